#!/usr/bin/env python3
# Writes the placeholder XACT files the engine loads (PerfectGame.LoadContent):
#   LandetSfx.xgs   (AudioEngine: the categories, no variables, curves or DSP presets)
#   Wave Bank.xwb   (WaveBank "Wave Bank": one short silent 16-bit PCM mono wave)
#   Sound Bank.xsb  (SoundBank: one simple cue per name the code plays or gets, each a simple
#                    sound of that wave in the cue's category)
# in the binary layouts MonoGame 3.8.3's XACT readers take. Run from this folder.
import struct

CATEGORIES = ["Global", "Default", "Music", "SoundFx", "BgNoise", "Organ"]
CUES = {
    "BirdFlap": "SoundFx", "BirdJump": "SoundFx", "Fart": "SoundFx", "FilurEat": "SoundFx",
    "FilurKiss": "SoundFx", "MenuClick2": "SoundFx", "MenuClick3": "SoundFx", "PieceBonk": "SoundFx",
    "PieceFall": "SoundFx", "Wind": "BgNoise", "Music": "Music",
}
VOLUME_0DB = 180          # XACT's volume byte for 0 dB
RATE, SECONDS = 22050, 0.1
WAVE_BANK = "Wave Bank"

def u8(v): return struct.pack("<B", v)
def u16(v): return struct.pack("<H", v)
def u32(v): return struct.pack("<I", v)

def xgs():
    header_size = 77
    cats = b"".join(u8(255) + u16(0) + u16(0) + u8(0) + u16(0) + u8(VOLUME_0DB) + u8(0) for _ in CATEGORIES)
    names = b"".join(n.encode() + b"\0" for n in CATEGORIES)
    cats_off = header_size
    names_off = cats_off + len(cats)
    end = names_off + len(names)
    h = b"XGSF" + u16(0) + u16(46) + u16(0) + u32(0) + u32(0) + u8(1)
    h += u16(len(CATEGORIES)) + u16(0) + u16(0) + u16(0) + u16(0) + u16(0) + u16(0)
    h += u32(cats_off) + u32(end) + u32(0) * 4 + u32(names_off) + u32(end) + u32(end) + u32(0) + u32(end)
    assert len(h) == header_size
    return h + cats + names

def xwb():
    data = bytes(int(RATE * SECONDS) * 2)
    bank_off = 52
    bank = u32(0) + u32(1) + WAVE_BANK.encode().ljust(64, b"\0") + u32(24) + u32(64) + u32(4) + u32(0) + u32(0)
    meta_off = bank_off + len(bank)
    # format: codec PCM (0), 1 channel, rate, block align 2, 16 bits
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    meta = u32(0) + u32(fmt) + u32(0) + u32(len(data)) + u32(0) + u32(0)
    data_off = meta_off + len(meta)
    segs = [(bank_off, len(bank)), (meta_off, len(meta)), (0, 0), (0, 0), (data_off, len(data))]
    h = b"WBND" + u32(46) + u32(44) + b"".join(u32(o) + u32(l) for o, l in segs)
    assert len(h) == bank_off
    return h + bank + meta + data

def xsb():
    header_size = 74
    names = list(CUES)
    name_table = b"".join(n.encode() + b"\0" for n in names)
    wb_off = header_size
    wb_names = WAVE_BANK.encode().ljust(64, b"\0")
    cue_names_off = wb_off + len(wb_names)
    simple_off = cue_names_off + len(name_table)
    sounds_off = simple_off + 5 * len(names)
    sound = lambda cat: u8(0) + u16(CATEGORIES.index(cat)) + u8(VOLUME_0DB) + u16(0) + u8(0) + u16(12) + u16(0) + u8(0)
    simple = b"".join(u8(0) + u32(sounds_off + 12 * i) for i in range(len(names)))
    sounds = b"".join(sound(CUES[n]) for n in names)
    h = b"SDBK" + u16(0) + u16(43) + u16(0) + u32(0) + u32(0) + u8(1)
    h += u16(len(names)) + u16(0) + u16(0) + u16(0) + u8(1) + u16(len(names)) + u16(len(name_table)) + u16(0)
    h += u32(simple_off) + u32(0) + u32(cue_names_off) + u32(0) * 3 + u32(wb_off) + u32(0) * 3
    assert len(h) == header_size
    return h + wb_names + name_table + simple + sounds

for name, build in [("LandetSfx.xgs", xgs), ("Wave Bank.xwb", xwb), ("Sound Bank.xsb", xsb)]:
    with open(name, "wb") as f:
        f.write(build())
