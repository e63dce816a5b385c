#!/usr/bin/env python3
# Writes the blank placeholder textures (plain single-colour PNGs, no drawing) for every texture
# name the engine and the game load. Animation sheets hold a whole number of the frame
# width/height the code passes to Animation.setAll/setFrameSize. Run from this folder.
import struct, zlib

def png(name, w, h, rgba):
    row = b"\x00" + bytes(rgba) * w
    raw = zlib.compress(row * h, 9)
    def chunk(t, d):
        return struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d) & 0xffffffff)
    with open(name + ".png", "wb") as f:
        f.write(b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
                + chunk(b"IDAT", raw) + chunk(b"IEND", b""))

CLEAR = (0, 0, 0, 0)
T = {
    # engine
    "Sky0": (64, 64, (150, 200, 240, 255)), "Border": (64, 64, CLEAR), "Sea": (64, 64, (40, 80, 160, 200)),
    "Ground": (1024, 30, (90, 140, 60, 255)), "SpikyGround": (1024, 30, (120, 60, 60, 255)),
    "point": (8, 8, (255, 255, 0, 255)), "Selection": (32, 32, (255, 255, 255, 120)),
    # states
    "MenuButtonNewGame": (200, 50, (230, 200, 120, 255)), "MenuButtonCredits": (200, 50, (230, 200, 120, 255)),
    "MenuButtonOptions": (200, 50, (230, 200, 120, 255)), "MenuButtonExit": (200, 50, (230, 200, 120, 255)),
    "Title": (400, 120, (250, 240, 200, 255)), "MenuArrow": (30, 20, (60, 60, 60, 255)),
    "MenuArrowDown": (30, 20, (60, 60, 60, 255)), "Demo": (100, 40, (200, 200, 200, 255)),
    "Loading": (200, 50, (220, 220, 220, 255)), "Credits": (400, 300, (240, 230, 210, 255)),
    "TheEnd": (300, 100, (240, 230, 210, 255)), "ButIsThereAWay": (200, 50, (240, 230, 210, 255)),
    "SecretMessage": (300, 100, (240, 230, 210, 255)),
    # creatures (frame width x height as in Filur/Devo/Bird/Elk/Snail)
    "PartyHatEat": (160, 150, (220, 120, 200, 255)), "PartyHatKiss": (80, 60, (220, 120, 200, 255)),
    "PartyHatWalk": (80, 60, (220, 120, 200, 255)), "SmallPlopp": (600, 150, (255, 255, 255, 160)),
    "DevoWalk": (800, 239, (200, 80, 40, 255)), "BirdEat": (400, 175, (60, 60, 200, 255)),
    "BirdWalk": (400, 175, (60, 60, 200, 255)), "BirdFly": (400, 175, (60, 60, 200, 255)),
    "ElkEat": (400, 218, (140, 100, 60, 255)), "ElkIdle": (400, 218, (140, 100, 60, 255)),
    "ElkWalk": (400, 218, (140, 100, 60, 255)), "SnailEat": (240, 40, (180, 160, 60, 255)),
    "SnailSex": (240, 40, (180, 160, 60, 255)), "SnailSlide": (240, 40, (180, 160, 60, 255)),
    # player and objects (preloaded by StartLevelState)
    "LiftArm": (40, 20, (250, 200, 160, 255)), "Bubble": (128, 128, (200, 230, 255, 120)),
    "Plopp": (1200, 300, (255, 255, 255, 160)), "Frame": (64, 64, CLEAR), "Hat": (60, 40, (80, 80, 80, 255)),
    "Dice": (40, 40, (250, 250, 250, 255)), "Door": (100, 160, (120, 80, 40, 255)), "Log": (200, 40, (120, 80, 40, 255)),
    "Book": (60, 40, (160, 40, 40, 255)), "Kloss": (40, 40, (40, 160, 40, 255)), "Salter": (30, 50, (230, 230, 230, 255)),
    "Tower": (200, 400, (160, 160, 160, 255)), "WaterTap": (200, 200, (120, 120, 140, 255)),
    "Pencil": (80, 20, (230, 200, 40, 255)), "Box": (60, 60, (160, 120, 80, 255)), "Flask": (30, 60, (120, 200, 220, 255)),
    "Flashlight": (60, 30, (60, 60, 60, 255)), "Cirkus": (80, 80, (200, 40, 40, 255)), "Cheese": (60, 40, (250, 220, 80, 255)),
    "BigStone": (120, 100, (120, 120, 120, 255)), "FlowingWaterFx": (1200, 275, (80, 140, 255, 160)),

    # art the factory's classes load (trees, fruit, clouds, boat, moon, seeds, pieces' base, help-sign sheet)
    "Base": (200, 60, (160, 160, 160, 255)), "Boat": (300, 80, (140, 90, 40, 255)), "Seed": (10, 10, (120, 90, 40, 255)),
    "Cloud0": (300, 150, (255, 255, 255, 204)), "Cloud1": (250, 120, (255, 255, 255, 204)),
    "Cloud2": (400, 180, (255, 255, 255, 204)), "Cloud3": (200, 100, (255, 255, 255, 204)),
    "Blueberry": (24, 24, (40, 40, 200, 255)), "Lingon": (24, 24, (200, 30, 30, 255)), "Cloudberry": (24, 24, (240, 160, 40, 255)),
    "Starberry": (24, 24, (250, 230, 60, 255)), "Onion": (30, 30, (230, 220, 200, 255)),
    "FallingSand": (80, 20, (200, 170, 100, 204)), "HelpSigns": (1800, 308, (250, 240, 200, 255)),
    "Moon": (200, 200, (250, 250, 220, 255)), "MoonSign": (100, 150, (120, 80, 40, 255)), "Stone": (60, 50, (130, 130, 130, 255)),
}
for n in ["Blueberry", "Lingon", "Cloudberry", "Starberry", "Onion"]:
    T[n + "Tree"] = (128, 192, (50, 120, 50, 255))
for n in ["PlayerWalk", "PlayerWalkLift", "PlayerJumpLeft", "PlayerJumpLift", "PlayerFallLeft", "PlayerFallLift", "PlayerOuch", "PlayerFly"]:
    T[n] = (1200, 200, (250, 200, 160, 255))
for fam, col in [("Flower", (240, 80, 120, 255)), ("Grass", (60, 160, 60, 255)), ("SpikyGrass", (100, 120, 40, 255)), ("SmokeHole", (80, 80, 80, 255))]:
    for i in range(10):
        T[fam + str(i)] = (64, 96, col)

for name, (w, h, c) in T.items():
    png(name, w, h, c)
print(len(T), "textures")
