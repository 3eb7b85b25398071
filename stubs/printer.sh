#!/usr/bin/env bash
# Printer stand-in: a CUPS server on this machine with Debian's cups-pdf queue "PDF" as the
# default printer. Mono's printing (PrintPreviewControl, PrintDocument.Print) needs a CUPS
# printer; pages printed to this one land as PDF files in ~/PDF.
set -e
if ! command -v cupsd >/dev/null || [ ! -e /usr/lib/cups/backend/cups-pdf ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y cups printer-driver-cups-pdf
fi
if ! lpstat -r 2>/dev/null | grep -q "scheduler is running"; then
  cupsd
  for i in $(seq 1 30); do
    lpstat -r 2>/dev/null | grep -q "scheduler is running" && break
    sleep 1
  done
fi
if ! lpstat -p PDF >/dev/null 2>&1; then
  lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
fi
lpadmin -d PDF
