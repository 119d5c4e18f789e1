# Writes placeholder XACT banks (assb.xgs, "Sound Bank.xsb", "Wave Bank.xwb") into the folder
# given as the only argument: one plain tone per cue (silence for "Silence"), 22050 Hz mono 16-bit.
# Usage: python3 make_banks.py <output folder>
import math, os, struct, sys

RATE = 22050
BANK = b"Wave Bank"
VOL0 = 0xB4  # 0 dB
# cue name, category (0 = Default, 1 = Music), tone Hz (0 = silent), seconds, loops
CUES = [("Silence", 1, 0, 0.1, True), ("Menu_1", 1, 220, 1, True), ("Action_1", 1, 262, 1, True),
        ("Action_2", 1, 294, 1, True), ("Action_3", 1, 330, 1, True),
        ("impact", 0, 110, 0.15, False), ("menu_OK", 0, 880, 0.1, False),
        ("menu_MOVE", 0, 660, 0.05, False), ("menu_BACK", 0, 440, 0.1, False),
        ("explosion", 0, 80, 0.4, False), ("victory", 0, 523, 0.5, False),
        ("swoosh", 0, 1200, 0.15, False)]


def settings():
    # Header (77 bytes), then categories (10 bytes each), then their names.
    cats = [(0xFF, 0x02, b"Default"), (0xFF, 0x03, b"Music")]
    cat_off = 77
    names_off = cat_off + 10 * len(cats)
    head = b"XGSF" + struct.pack("<HHHIIB7H11I", 0, 42, 0, 0, 0, 1, len(cats), 0, 0, 0, 0, 0, 0,
                                 cat_off, names_off, 0, 0, 0, 0, names_off, names_off, 0, 0, 0)
    # instance limit, fade in/out (ms), flags (replace oldest), unknown, volume, visibility
    body = b"".join(struct.pack("<BHHBHBB", n, 0, 0, 2 << 3, 0, VOL0, vis) for n, vis, _ in cats)
    return head + body + b"".join(name + b"\0" for _, _, name in cats)


def sound_bank():
    # Header (74 bytes), wave bank name (64), simple cues (5 bytes each), cue names, then per cue
    # one complex sound (10 bytes) with one clip (9 bytes) holding one play-wave event (17 bytes).
    n = len(CUES)
    names = b"".join(c[0].encode() + b"\0" for c in CUES)
    bank_off = 74
    cues_off = bank_off + 64
    names_off = cues_off + 5 * n
    sounds_off = names_off + len(names)
    cues, sounds = b"", b""
    for i, (name, cat, hz, secs, loop) in enumerate(CUES):
        off = sounds_off + len(sounds)
        cues += struct.pack("<BI", 0, off)
        sounds += struct.pack("<BHBhBHB", 1, cat, VOL0, 0, 0, 0, 1)
        sounds += struct.pack("<BIHH", VOL0, off + 19, 0, 0)
        sounds += struct.pack("<BIHBBHBBHH", 1, 1, 0, 0, 0, i, 0, 255 if loop else 0, 0, 0)
    head = b"SDBK" + struct.pack("<HHHIIB4HBHHH10I", 0, 43, 0, 0, 0, 1, n, 0, 0, n, 1, n,
                                 len(names), 0, cues_off, 0, names_off, 0, 0, 0, bank_off, 0, 0,
                                 sounds_off)
    return head + BANK.ljust(64, b"\0") + cues + names + sounds


def wave_bank():
    # Version 46 / header version 44: header (52 bytes), bank data (96), 24-byte entries, data.
    n = len(CUES)
    fmt = 0 | 1 << 2 | RATE << 5 | 2 << 23 | 1 << 31  # PCM, mono, rate, block align 2, 16-bit
    meta, data = b"", b""
    for name, cat, hz, secs, loop in CUES:
        count = int(RATE * secs)
        wave = struct.pack("<%dh" % count, *(int(8000 * math.sin(2 * math.pi * hz * t / RATE))
                                             for t in range(count)))
        meta += struct.pack("<6I", count << 4, fmt, len(data), len(wave), 0, count if loop else 0)
        data += wave
    meta_off = 52 + 96
    data_off = meta_off + len(meta)
    head = b"WBND" + struct.pack("<2I10I", 46, 44, 52, 96, meta_off, len(meta), 0, 0, 0, 0,
                                 data_off, len(data))
    bank = struct.pack("<2I64s4IQ", 0, n, BANK, 24, 0, 4, 0, 0)
    return head + bank + meta + data


out = sys.argv[1]
os.makedirs(out, exist_ok=True)
for fname, make in (("assb.xgs", settings), ("Sound Bank.xsb", sound_bank),
                    ("Wave Bank.xwb", wave_bank)):
    with open(os.path.join(out, fname), "wb") as f:
        f.write(make())
