#!/usr/bin/env bash
# Stand-in for the report server's printer: 020 reads the paper sizes of the default printer
# (System.Drawing.Printing through CUPS under Mono), and with no printer it throws. This starts
# CUPS (Debian's cups-daemon, cups-client; installed here if missing) if it is not running and
# adds a default queue, ReportPrinter, whose only paper is A4. Nothing is ever printed; its
# address is a loopback one.
set -euo pipefail
if ! command -v lpadmin >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends cups-daemon cups-client >/dev/null
fi
pgrep -x cupsd >/dev/null || cupsd
for _ in $(seq 50); do lpstat -r 2>/dev/null | grep -q "scheduler is running" && break; sleep 0.1; done
if ! lpstat -d 2>/dev/null | grep -q ReportPrinter; then
  lpadmin -p ReportPrinter -E -v ipp://127.0.0.1:9/none -P "$(dirname "$0")/ReportPrinter.ppd" 2>/dev/null
  lpadmin -d ReportPrinter
fi
