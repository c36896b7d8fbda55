-- Seed for the game database: made into persistentDataPath/<GameData.DATABASE_NAME> when that file is missing.
-- Booleans are the text 'True'/'False'.
CREATE TABLE GameSettings (music TEXT, sfx TEXT, ad_choice TEXT, vibrates TEXT, coins INTEGER, potions INTEGER, multikill INTEGER, replay_coins_divider INTEGER, bonus_unlocks_at_level INTEGER, elixir_fill_time INTEGER, elixier_on_enemy TEXT);
INSERT INTO GameSettings VALUES ('True', 'True', 'True', 'True', 500, 5, 20, 5, 2, 10, 'False');

CREATE TABLE Objectives (key TEXT, killed INTEGER, completed TEXT);
INSERT INTO Objectives VALUES
 ('Minion', 0, 'False'), ('LarvaRider', 0, 'False'), ('FlyMinion', 0, 'False'), ('Boss', 0, 'False'), ('Multikill', 0, 'False');

CREATE TABLE BonusData (last_played TEXT NULL, successive_played_days INTEGER);
INSERT INTO BonusData VALUES (NULL, 0);

CREATE TABLE InAppPurchase (isPosion TEXT, cost REAL, quantity INTEGER, android TEXT);
INSERT INTO InAppPurchase VALUES
 ('False', 0.99, 2000, 'com.mibenix.ragemo.small_coins_pack_1000'),
 ('True', 0.99, 10, 'com.mibenix.ragemo.small.milk.pack'),
 ('False', 1.99, 5000, 'com.mibenix.ragemo.medium_coins_5000'),
 ('True', 1.99, 25, 'com.mibenix.ragemo.large.medium.pack'),
 ('False', 4.99, 20000, 'com.mibenix.ragemo.large.coins.pack'),
 ('True', 4.99, 100, 'com.mibenix.ragemo.large.milk.pack');

CREATE TABLE Player (name TEXT, description TEXT, total_health INTEGER, current_weapon TEXT, primary_weapon_1 TEXT NULL, primary_weapon_2 TEXT NULL, secondary_weapon_1 TEXT NULL, secondary_weapon_2 TEXT NULL, secondary_weapon_3 TEXT NULL);
INSERT INTO Player VALUES ('Farmer', 'Keeps the larvae off the farm', 100, 'Shotgun', 'Shotgun', 'Handgun', 'Kamikaze Bee', 'Molotov', 'Penguin');

CREATE TABLE Node (id INTEGER, locked TEXT, playCount INTEGER, starRating INTEGER, cleared TEXT, health_on_replay INTEGER, title TEXT, bonus TEXT);
INSERT INTO Node VALUES
 (1, 'False', 0, 0, 'False', 30, 'Meadow_Hold the fence against the first larvae', '{"data": {"75": {"min": 40, "max": 60}, "50": {"min": 20, "max": 40}, "0": {"min": 5, "max": 15}}}'),
 (2, 'True', 0, 0, 'False', 30, 'Barn_Riders come out of the hay', '{"data": {"75": {"min": 50, "max": 70}, "50": {"min": 25, "max": 50}, "0": {"min": 10, "max": 20}}}'),
 (3, 'True', 0, 0, 'False', 30, 'Orchard_Flyers drop from the trees', '{"data": {"75": {"min": 60, "max": 80}, "50": {"min": 30, "max": 60}, "0": {"min": 10, "max": 25}}}'),
 (4, 'True', 0, 0, 'False', 30, 'Pond_Tougher larvae wade across', '{"data": {"75": {"min": 70, "max": 90}, "50": {"min": 35, "max": 70}, "0": {"min": 15, "max": 30}}}'),
 (5, 'True', 0, 0, 'False', 30, 'Field_The swarm grows', '{"data": {"75": {"min": 80, "max": 100}, "50": {"min": 40, "max": 80}, "0": {"min": 15, "max": 35}}}'),
 (6, 'True', 0, 0, 'False', 30, 'Hive_The queen larva comes', '{"data": {"75": {"min": 100, "max": 150}, "50": {"min": 50, "max": 100}, "0": {"min": 20, "max": 40}}}');

CREATE TABLE Tutorial (step INTEGER, description TEXT, completed TEXT);
INSERT INTO Tutorial VALUES
 (1, 'Tap an enemy to shoot it', 'False'),
 (2, 'Drag a weapon onto the field to throw it', 'False'),
 (3, 'Tap here to switch your gun', 'False'),
 (4, 'The card is full: tap it to call your ally', 'False'),
 (5, 'Tap the drop to collect it', 'False');

CREATE TABLE Weapons (id INTEGER, name TEXT, subtitle TEXT, description TEXT, is_primary TEXT, has_quiver TEXT, unlocked TEXT, counts INTEGER, total_quiver INTEGER, max_quiver INTEGER, current_level INTEGER, max_level INTEGER, buy_cost INTEGER, ammo_cost INTEGER, ammo_pack INTEGER, max_count INTEGER, upgrade_cost INTEGER, damage REAL);
INSERT INTO Weapons VALUES
 (1, 'Shotgun', 'Old faithful', 'Unlimited shells; buy a bigger clip', 'True', 'True', 'True', 9999, 5, 8, 0, 4, 0, 100, 0, 0, 150, 20),
 (2, 'Handgun', 'Quick shots', 'Light and fast to reload', 'True', 'True', 'True', 30, 8, 8, 0, 4, 200, 50, 20, 200, 100, 25),
 (3, 'M29', 'Hand cannon', 'Slow but hits hard', 'True', 'True', 'False', 12, 6, 6, 0, 4, 400, 60, 12, 120, 200, 45),
 (4, 'Mp5', 'Bullet hose', 'A big clip of light rounds', 'True', 'True', 'False', 60, 20, 20, 0, 4, 600, 80, 60, 400, 250, 15),
 (5, 'Kamikaze Bee', 'Stinging blast', 'Blows up where it lands', 'False', 'False', 'True', 3, 0, 0, 0, 3, 300, 100, 3, 10, 200, 60),
 (6, 'Molotov', 'Fire bottle', 'Burns the larvae around it', 'False', 'False', 'True', 3, 0, 0, 0, 3, 300, 100, 3, 10, 200, 50),
 (7, 'Penguin', 'Cold friend', 'Freezes the larvae for a while', 'False', 'False', 'True', 2, 0, 0, 0, 3, 300, 120, 2, 6, 200, 0);

CREATE TABLE Npc (id INTEGER, name TEXT, subtitle TEXT, description TEXT, unlocked TEXT, level INTEGER, cost INTEGER, buy_cost INTEGER, health REAL, damage REAL);
INSERT INTO Npc VALUES
 (1, 'Beaver', 'Log chewer', 'Bites the larvae on the ground', 'False', 0, 4, 300, 120, 10),
 (2, 'Chicken', 'Angry hen', 'Pecks hard and fast', 'False', 0, 6, 500, 80, 15),
 (3, 'Pig', 'Mud tank', 'Pushes through the swarm', 'False', 0, 5, 400, 100, 12);

CREATE TABLE Enemy (id INTEGER, name TEXT, health REAL, can_fly TEXT, speed REAL, interval REAL, damage REAL, stop_at REAL, can_shoot TEXT, coins INTEGER, elixir_points INTEGER);
INSERT INTO Enemy VALUES
 (1, 'Minion', 40, 'False', 1.5, 1.0, 5, -2, 'False', 10, 1),
 (2, 'LarvaRider', 80, 'False', 1.3, 1.2, 10, -2, 'False', 20, 2),
 (3, 'FlyMinion', 30, 'True', 1.8, 1.0, 8, -2.5, 'False', 15, 1),
 (4, 'Boss', 600, 'False', 1.0, 1.5, 20, -1.5, 'False', 100, 3);

CREATE TABLE Drops (id INTEGER, name TEXT);
INSERT INTO Drops VALUES
 (1, 'Coin'), (2, 'Health'), (3, 'Potions'), (4, 'Handgun'), (5, 'Kamikaze Bee'), (6, 'Beaver'), (7, 'Chicken'), (8, 'Pig');

-- One row per spawn: delay is the seconds after the previous spawn; "drop" (quoted: a keyword) is a Drops.id (0 none).
CREATE TABLE Level (id INTEGER, level INTEGER, wave INTEGER, enemy TEXT, delay REAL, "drop" INTEGER, drop_count INTEGER, more_health REAL, version TEXT, is_boss TEXT);
INSERT INTO Level VALUES
 (1, 1, 1, 'Minion', 1, 0, 0, 0, '', 'False'),
 (2, 1, 1, 'Minion', 2, 1, 30, 0, '', 'False'),
 (3, 1, 2, 'Minion', 4, 0, 0, 0, '', 'False'),
 (4, 1, 2, 'Minion', 2, 4, 10, 0, '', 'False'),
 (5, 2, 1, 'Minion', 1, 0, 0, 0, '', 'False'),
 (6, 2, 1, 'Minion', 2, 1, 40, 0, '', 'False'),
 (7, 2, 2, 'LarvaRider', 4, 0, 0, 0, '', 'False'),
 (8, 2, 2, 'Minion', 2, 5, 2, 0, 'v2', 'False'),
 (9, 2, 3, 'LarvaRider', 4, 2, 20, 0, '', 'False'),
 (10, 2, 3, 'Minion', 2, 0, 0, 0, '', 'False'),
 (11, 3, 1, 'Minion', 1, 0, 0, 0, '', 'False'),
 (12, 3, 1, 'FlyMinion', 2, 1, 40, 0, '', 'False'),
 (13, 3, 2, 'Minion', 4, 0, 0, 0, 'v2', 'False'),
 (14, 3, 2, 'LarvaRider', 2, 6, 1, 0, '', 'False'),
 (15, 3, 3, 'FlyMinion', 4, 3, 1, 0, '', 'False'),
 (16, 3, 3, 'Minion', 1.5, 0, 0, 10, 'v2', 'False'),
 (17, 3, 3, 'LarvaRider', 2, 0, 0, 0, '', 'False'),
 (18, 4, 1, 'Minion', 1, 0, 0, 20, '', 'False'),
 (19, 4, 1, 'Minion', 1.5, 0, 0, 20, 'v2', 'False'),
 (20, 4, 2, 'LarvaRider', 4, 1, 50, 20, '', 'False'),
 (21, 4, 2, 'FlyMinion', 2, 0, 0, 0, '', 'False'),
 (22, 4, 3, 'LarvaRider', 4, 7, 1, 20, '', 'False'),
 (23, 4, 3, 'Minion', 1.5, 0, 0, 20, 'v2', 'False'),
 (24, 4, 4, 'FlyMinion', 4, 2, 30, 0, '', 'False'),
 (25, 4, 4, 'LarvaRider', 2, 0, 0, 20, '', 'False'),
 (26, 5, 1, 'Minion', 1, 0, 0, 30, '', 'False'),
 (27, 5, 1, 'FlyMinion', 1.5, 1, 60, 0, '', 'False'),
 (28, 5, 2, 'LarvaRider', 4, 0, 0, 30, '', 'False'),
 (29, 5, 2, 'Minion', 1.5, 0, 0, 30, 'v2', 'False'),
 (30, 5, 2, 'Minion', 1.5, 8, 1, 30, 'v2', 'False'),
 (31, 5, 3, 'FlyMinion', 4, 0, 0, 10, '', 'False'),
 (32, 5, 3, 'LarvaRider', 2, 3, 1, 30, '', 'False'),
 (33, 5, 4, 'LarvaRider', 4, 0, 0, 30, '', 'False'),
 (34, 5, 4, 'Minion', 1.5, 0, 0, 30, 'v2', 'False'),
 (35, 6, 1, 'Minion', 1, 0, 0, 40, '', 'False'),
 (36, 6, 1, 'FlyMinion', 1.5, 1, 60, 10, '', 'False'),
 (37, 6, 2, 'LarvaRider', 4, 0, 0, 40, '', 'False'),
 (38, 6, 2, 'Minion', 1.5, 0, 0, 40, 'v2', 'False'),
 (39, 6, 2, 'LarvaRider', 1.5, 2, 30, 40, '', 'False'),
 (40, 6, 3, 'FlyMinion', 4, 0, 0, 20, '', 'False'),
 (41, 6, 3, 'Minion', 1.5, 5, 2, 40, 'v2', 'False'),
 (42, 6, 3, 'LarvaRider', 1.5, 0, 0, 40, '', 'False'),
 (43, 6, 4, 'Boss', 5, 1, 100, 0, '', 'True');
