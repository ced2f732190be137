#!/usr/bin/env python3
"""Makes src/Resources/Levels/Level<N>.bytes, in the .sap format that Level.cs reads, from levels.txt.

Every instance gets empty tags, no frames and group 1, so every object can be tapped from every camera.
Every camera element stands at the viewpoint (the origin, looking along +z); every other object stands
on a grid in front of it, so each shows at its own point of a 720x1280 screen.
Run from anywhere: python3 tools/make_levels.py
"""
import math
import os
import struct

HERE = os.path.dirname(os.path.abspath(__file__))
OUT = os.path.join(HERE, "..", "src", "Resources", "Levels")
DEPTH = 30.0
SPACING = 1.25
COLUMNS = 20
KINDS = {"camera": "Camera", "mesh": "Mesh", "particles": "Particles"}


def name(text):
    data = text.encode("ascii")
    assert len(data) <= 64, text
    return data + b"\0" * (64 - len(data))


def read_listing():
    levels = {}
    for line in open(os.path.join(HERE, "levels.txt")):
        if not line.strip() or line.startswith("#"):
            continue
        head, names = line.split(":", 1)
        level, kind = head.split()
        objects = levels.setdefault(level, [])
        for full in names.split(","):
            objects.append((KINDS[kind], full.strip()))
    return levels


def write_level(path, objects):
    out = [b"SAP", struct.pack("<B", 2), struct.pack("<3f", 0, 0, 0), struct.pack("<4f", 0, 0, 0, 1)]
    out.append(struct.pack("<i", 0))
    out.append(struct.pack("<i", len(objects)))
    for kind, full in objects:
        parent, _, identifier = full.rpartition(".")
        out += [name(kind), name(identifier), name(parent), struct.pack("<i", 0), struct.pack("<i", 0)]
        out += [struct.pack("<i", 1), struct.pack("<i", 1)]
    out.append(struct.pack("<i", 0))
    out.append(struct.pack("<i", len(objects)))
    placed = [o for o in objects if o[0] != "Camera"]
    rows = math.ceil(len(placed) / COLUMNS)
    index = 0
    for kind, full in objects:
        x = y = z = 0.0
        # A camera element looks along its x axis: turned 90 degrees about y, it looks along +z.
        rotation = (0, 0, -math.sqrt(0.5), math.sqrt(0.5)) if kind == "Camera" else (0, 0, 0, 1)
        if kind != "Camera":
            row, column = divmod(index, COLUMNS)
            index += 1
            x = (column - (COLUMNS - 1) / 2) * SPACING
            y = ((rows - 1) / 2 - row) * SPACING + 2
            z = DEPTH
        # The file stores a world point (x, y, z) as (-x, -z, y) and a rotation (x, y, z, w) as (x, z, -y, w).
        out += [name(kind), name(full), struct.pack("<3f", -x, -z, y), struct.pack("<4f", *rotation), struct.pack("<3f", 1, 1, 1)]
    with open(path, "wb") as f:
        f.write(b"".join(out))


def main():
    os.makedirs(OUT, exist_ok=True)
    for level, objects in read_listing().items():
        write_level(os.path.join(OUT, level + ".bytes"), objects)


main()
