"""Stand-in for the app's own version launcher: logs the start it is asked for and exits 0."""
import argparse
import os

parser = argparse.ArgumentParser()
parser.add_argument("--install-root", required=True)
parser.add_argument("command", choices=["start"])
parser.add_argument("--port", type=int, required=True)
args = parser.parse_args()
logs = os.path.join(args.install_root, "data", "logs")
os.makedirs(logs, exist_ok=True)
with open(os.path.join(logs, "startup.log"), "a") as log:
    log.write(f"port={args.port} OLIVIA_PORT={os.environ.get('OLIVIA_PORT')} cwd={os.getcwd()}\n")
