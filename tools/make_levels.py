#!/usr/bin/env python3
"""Makes src/Resources/Levels/Level<N>.bytes, in the .sap format that Level.cs reads, from levels.txt.

Every instance gets group 1, so every object can be tapped from every camera, and no tags or frames,
unless a `set` line gives it others. Every camera element stands at the viewpoint (the origin, looking
along +z); every other object stands on a grid in front of it, spaced so that the game's lenient tap
(a sphere cast of radius 0.5) from one object's centre reaches no other, even where a `set` line
scales objects on the grid, and sized to the part of a 720x1280 screen that the in-game buttons
leave free. A `set` line places an object elsewhere.
Run from anywhere: python3 tools/make_levels.py
"""
import math
import os
import struct

HERE = os.path.dirname(os.path.abspath(__file__))
OUT = os.path.join(HERE, "..", "src", "Resources", "Levels")
SPACING = 2.5
# The free part of the screen as tangents of the camera's view (field of view 82 degrees, 720x1280):
# x from 5% to 95% of the width, y from 20% to 88% of the height.
TAN_Y = math.tan(math.radians(41))
TAN_X = TAN_Y * 720 / 1280
FREE_X = (-0.9 * TAN_X, 0.9 * TAN_X)
FREE_Y = (-0.6 * TAN_Y, 0.76 * TAN_Y)
KINDS = {"camera": "Camera", "mesh": "Mesh", "particles": "Particles"}


def name(text):
    data = text.encode("ascii")
    assert len(data) <= 64, text
    return data + b"\0" * (64 - len(data))


def numbers(text):
    return [float(v) for v in text.split(",")]


def mul(p, q):
    return (p[3] * q[0] + p[0] * q[3] + p[1] * q[2] - p[2] * q[1],
            p[3] * q[1] - p[0] * q[2] + p[1] * q[3] + p[2] * q[0],
            p[3] * q[2] + p[0] * q[1] - p[1] * q[0] + p[2] * q[3],
            p[3] * q[3] - p[0] * q[0] - p[1] * q[1] - p[2] * q[2])


def euler(x, y, z):
    """Unity's Quaternion.Euler (z, then x, then y), as (x, y, z, w)."""
    def axis(a, degrees):
        s = math.sin(math.radians(degrees) / 2)
        return tuple(s if i == a else 0.0 for i in range(3)) + (math.cos(math.radians(degrees) / 2),)
    return mul(mul(axis(1, y), axis(0, x)), axis(2, z))


def read_listing():
    """levels: level -> list of [kind, full name, settings]. A `set` line's settings are key=value words:
    at=x,y,z (world point: x right, y up, z away from the viewpoint), near=other,dx,dy,dz (another
    object's point plus an offset), rot=x,y,z (Euler degrees), scale=x,y,z, tags=break;fw:target (tags
    split by ';', a tag's properties by ':'), frames=x,y,z,rx,ry,rz;... (local pose per frame),
    groups=1;5 (the instance's groups: an object is tapped only from a camera that shares one; a
    camera given groups lists group 1 too, so it still reaches the objects no line names)."""
    levels = {}
    for line in open(os.path.join(HERE, "levels.txt")):
        if not line.strip() or line.startswith("#"):
            continue
        head, rest = line.split(":", 1)
        level, kind = head.split(None, 1)
        objects = levels.setdefault(level, [])
        if kind.startswith("set "):
            target = kind.split()[1]
            entry = next(o for o in objects if o[1] == target)
            entry[2].update(word.split("=", 1) for word in rest.split())
            continue
        for full in rest.split(","):
            objects.append([KINDS[kind], full.strip(), {}])
    return levels


def grid(count, spacing):
    """Columns, rows and depth of the largest grid of count objects, spacing apart, that fits the free part of the screen."""
    best = None
    for columns in range(1, max(count, 1) + 1):
        rows = math.ceil(count / columns)
        step = min((FREE_X[1] - FREE_X[0]) / max(columns - 1, 1), (FREE_Y[1] - FREE_Y[0]) / max(rows - 1, 1))
        if best is None or step > best[2]:
            best = (columns, rows, step)
    columns, rows, step = best
    return columns, rows, spacing / step


def frame_bytes(values, parented):
    x, y, z = values[0:3]
    q = euler(*values[3:6])
    if parented:
        return struct.pack("<3f", -x, y, z) + struct.pack("<4f", q[0], -q[1], -q[2], q[3]) + struct.pack("<3f", 1, 1, 1)
    # Unparented frames are turned -90 degrees about x when read: store the rotation turned back.
    q = mul(q, euler(90, 0, 0))
    return struct.pack("<3f", -x, -z, y) + struct.pack("<4f", q[0], q[2], -q[1], q[3]) + struct.pack("<3f", 1, 1, 1)


def write_level(path, objects):
    out = [b"SAP", struct.pack("<B", 2), struct.pack("<3f", 0, 0, 0), struct.pack("<4f", 0, 0, 0, 1)]
    out.append(struct.pack("<i", 0))
    out.append(struct.pack("<i", len(objects)))
    for kind, full, settings in objects:
        parent, _, identifier = full.rpartition(".")
        out += [name(kind), name(identifier), name(parent)]
        tags = [t.split(":") for t in settings["tags"].split(";")] if "tags" in settings else []
        out.append(struct.pack("<i", len(tags)))
        for tag in tags:
            out += [name(tag[0]), struct.pack("<i", len(tag) - 1)] + [name(p) for p in tag[1:]]
        frames = [numbers(f) for f in settings["frames"].split(";")] if "frames" in settings else []
        out.append(struct.pack("<i", len(frames)))
        out += [frame_bytes(f, parent != "") for f in frames]
        groups = [int(g) for g in settings.get("groups", "1").split(";")]
        out += [struct.pack("<i", len(groups))] + [struct.pack("<i", g) for g in groups]
    out.append(struct.pack("<i", 0))
    out.append(struct.pack("<i", len(objects)))
    on_grid = [o for o in objects if o[0] != "Camera" and "at" not in o[2] and "near" not in o[2]]
    # Scaled objects on the grid keep the clear space between them that unscaled ones have.
    spacing = SPACING - 1 + max([1] + [max(numbers(o[2]["scale"])) for o in on_grid if "scale" in o[2]])
    columns, rows, depth = grid(len(on_grid), spacing)
    middle_y = (FREE_Y[0] + FREE_Y[1]) / 2 * depth
    points = {}
    for index, (kind, full, settings) in enumerate(on_grid):
        row, column = divmod(index, columns)
        points[full] = ((column - (columns - 1) / 2) * spacing, middle_y + ((rows - 1) / 2 - row) * spacing, depth)
    for kind, full, settings in objects:
        if kind == "Camera":
            points[full] = (0.0, 0.0, 0.0)
        elif "at" in settings:
            points[full] = tuple(numbers(settings["at"]))
    for kind, full, settings in objects:
        if "near" in settings:
            other, *offset = settings["near"].split(",")
            points[full] = tuple(a + float(b) for a, b in zip(points[other], offset))
    for kind, full, settings in objects:
        x, y, z = points[full]
        # A camera element looks along its x axis: turned 90 degrees about y, it looks along +z.
        rotation = euler(0, 90, 0) if kind == "Camera" else euler(*numbers(settings.get("rot", "0,0,0")))
        sx, sy, sz = numbers(settings.get("scale", "1,1,1"))
        # The file stores a world point (x, y, z) as (-x, -z, y), a rotation (x, y, z, w) as (x, z, -y, w)
        # and a scale (x, y, z) as (x, z, y).
        out += [name(kind), name(full), struct.pack("<3f", -x, -z, y), struct.pack("<4f", rotation[0], rotation[2], -rotation[1], rotation[3]), struct.pack("<3f", sx, sz, sy)]
    with open(path, "wb") as f:
        f.write(b"".join(out))


def main():
    os.makedirs(OUT, exist_ok=True)
    for level, objects in read_listing().items():
        write_level(os.path.join(OUT, level + ".bytes"), objects)


main()
