#!/usr/bin/env python3
"""Makes the sample catalogue (an SQLite .dxb file of the catalogue database replacement) from
SampleCatalogue.sql beside this script. usage: make-sample-catalogue.py <catalogue file>"""
import os, sqlite3, sys

if len(sys.argv) != 2:
    sys.exit(__doc__)
if os.path.exists(sys.argv[1]):
    os.remove(sys.argv[1])
os.makedirs(os.path.dirname(os.path.abspath(sys.argv[1])), exist_ok=True)
with sqlite3.connect(sys.argv[1]) as connection:
    with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "SampleCatalogue.sql"), encoding="utf-8") as script:
        connection.executescript(script.read())
print("made", sys.argv[1])
