#!/usr/bin/env bash
# Stand-in for the report server's printer: 020 reads the paper sizes of the default printer
# (System.Drawing.Printing through CUPS under Mono), and with no printer it throws. This starts
# CUPS (Debian's cups-daemon, cups-client) if it is not running and adds a default queue,
# ReportPrinter, whose only paper is A4. Nothing is ever printed; its address is a loopback one.
set -euo pipefail
pgrep -x cupsd >/dev/null || cupsd
for _ in $(seq 50); do lpstat -r >/dev/null 2>&1 && break; sleep 0.1; done
if ! lpstat -d 2>/dev/null | grep -q ReportPrinter; then
  lpadmin -p ReportPrinter -E -v ipp://127.0.0.1:9/none -P "$(dirname "$0")/ReportPrinter.ppd" 2>/dev/null
  lpadmin -d ReportPrinter
fi
