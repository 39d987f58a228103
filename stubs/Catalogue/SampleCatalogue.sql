-- Catalogue (.dxb) of the catalogue database replacement (stubs/Structure/DBA.cs): an SQLite
-- database in its plainest form. Sizes are in metres, fluxes in lumen, powers in watt.
-- Language 0 holds the default texts; information types: 0 name, 1 number, 2 description.

-- Files: photometries (NodeSubType 3), pictures (1) with their reduced pictures, documents (2).
CREATE TABLE File (Id INTEGER PRIMARY KEY, FileContentId INTEGER, FileName TEXT, NodeSubType INTEGER, Content BLOB, ReducedContent BLOB);
CREATE TABLE Article (Id INTEGER PRIMARY KEY, SortNo INTEGER, Picture INTEGER, ProductType TEXT, IkRating TEXT,
    Length REAL, Width REAL, Height REAL, Diameter REAL);
CREATE TABLE ArticleInformation (ArticleId INTEGER, LanguageId INTEGER, InformationType INTEGER, Content TEXT,
    PRIMARY KEY (ArticleId, LanguageId, InformationType));
-- Additional texts, pictures and files of an article or an accessory, by key (AdditionalText1, ...).
CREATE TABLE AdditionalInfo (ArticleId INTEGER, AccessoryId INTEGER, Key TEXT, Value TEXT);
-- Design criteria: MountingPlace, MountingType, Adjustability, Shape, Protection, Controlable, LightDistribution.
CREATE TABLE DesignCriterion (ArticleId INTEGER, Type TEXT, Value TEXT);
CREATE TABLE Mounting (ArticleId INTEGER, MountingType TEXT);
-- Groups: elements of a group key (Group1, Group2, ...) with their names per language.
CREATE TABLE GroupElement (Id INTEGER PRIMARY KEY, GroupKey TEXT, SortNo INTEGER, Picture INTEGER);
CREATE TABLE GroupElementName (ElementId INTEGER, LanguageId INTEGER, Name TEXT);
CREATE TABLE ArticleGroupElement (ArticleId INTEGER, ElementId INTEGER);
CREATE TABLE Region (Id INTEGER PRIMARY KEY, Name TEXT);
CREATE TABLE ArticleRegion (ArticleId INTEGER, RegionId INTEGER);
-- Luminaire structure: light emitting objects (photometric geometries) with their photometry, and
-- the equipments to choose for each, one lamp type each.
CREATE TABLE Leo (Id INTEGER PRIMARY KEY, ArticleId INTEGER, Ldc INTEGER, Lor REAL, SizeX REAL, SizeY REAL, SizeZ REAL, PositionZ REAL);
CREATE TABLE Lamp (Id INTEGER PRIMARY KEY, Name TEXT, Flux REAL, Power REAL, ColorTemperature TEXT, ColorIndex INTEGER,
    LampType TEXT, Socket TEXT, Color TEXT);
CREATE TABLE Equipment (Id INTEGER PRIMARY KEY, LeoId INTEGER, LampId INTEGER, LampCount INTEGER, TotalLoad REAL, SortNo INTEGER);
-- Accessories (profiles, covers) and their combinations for an article.
CREATE TABLE Accessory (Id INTEGER PRIMARY KEY, Name TEXT, Number TEXT, Picture INTEGER, AccessoryType TEXT, FluxCorrectionFactor REAL);
CREATE TABLE AccessoryCombi (Id INTEGER PRIMARY KEY, ArticleId INTEGER);
CREATE TABLE AccessoryCombiItem (CombiId INTEGER, AccessoryId INTEGER);
-- Modifications of an article by an accessory combination: ReferenceNodeId is the changed light
-- emitting object, or -1 for a combination of the member modifications.
CREATE TABLE Modification (Id INTEGER PRIMARY KEY, ArticleId INTEGER, CombiId INTEGER, ReferenceNodeId INTEGER);
CREATE TABLE ModificationMember (CombiModificationId INTEGER, ModificationId INTEGER);
CREATE TABLE ModificationFile (ModificationId INTEGER, FileId INTEGER);
CREATE TABLE ModificationInformation (ModificationId INTEGER, LanguageId INTEGER, InformationType INTEGER, Content TEXT);
CREATE TABLE ManufacturerInfo (Id INTEGER PRIMARY KEY, Name TEXT, Website TEXT, Picture INTEGER);

-- Sample catalogue of the manufacturer 'Example Vendor'.
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (1, 1, 'aura.ldt', 3, CAST('Example Vendor
1
0
4
90
19
10
R-DA-1001
Downlight Aura
DA-1001
aura.ldt
2026-12-01/Catalogue
200
200
80
200
200
0
0
0
0
100
85
1
0
1
1
LED 20W
2000
3000
80
20
0
0
0
0
0
0
0
0
0
0
0
90
180
270
0
10
20
30
40
50
60
70
80
90
100
110
120
130
140
150
160
170
180
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
260.0
256.1
244.3
225.2
199.2
167.1
130.0
88.9
45.1
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
260.0
256.1
244.3
225.2
199.2
167.1
130.0
88.9
45.1
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (2, 2, 'beam.ies', 3, CAST('IESNA:LM-63-2002
[TEST] R-SB-2001
[MANUFAC] Example Vendor
[LUMCAT] SB-2001
[LUMINAIRE] Spot Beam 2001
[LAMP] LED 15W
TILT=NONE
1 1200 1 10 2 1 2 0.08 0.08 0.12
1 1 15
0 10 20 30 40 50 60 70 80 90
0 90
1100.0 943.9 590.5 261.0 76.5 13.2 1.1 0.0 0.0 0.0
1000.0 871.3 571.3 274.0 90.8 18.7 2.0 0.1 0.0 0.0
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (3, 3, 'lumo.ldt', 3, CAST('Example Vendor
1
0
4
90
19
10
R-LL-3001
Linear Lumo
LL-3001
lumo.ldt
2026-12-01/Catalogue
1200
60
70
1200
60
0
0
0
0
100
85
1
0
1
1
LED 36W
4200
4000
80
36
0
0
0
0
0
0
0
0
0
0
0
90
180
270
0
10
20
30
40
50
60
70
80
90
100
110
120
130
140
150
160
170
180
180.0
221.0
257.1
283.9
298.2
298.2
283.9
257.1
221.0
180.0
15.0
15.0
15.0
15.0
15.0
15.0
15.0
15.0
15.0
260.0
256.1
244.3
225.2
199.2
167.1
130.0
88.9
45.1
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
180.0
221.0
257.1
283.9
298.2
298.2
283.9
257.1
221.0
180.0
15.0
15.0
15.0
15.0
15.0
15.0
15.0
15.0
15.0
260.0
256.1
244.3
225.2
199.2
167.1
130.0
88.9
45.1
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (4, 4, 'flood.ldt', 3, CAST('Example Vendor
1
0
4
90
19
10
R-FT-4001
Flood Terra
FT-4001
flood.ldt
2026-12-01/Catalogue
200
200
80
200
200
0
0
0
0
100
85
1
0
1
1
LED 50W
6000
4000
70
50
0
0
0
0
0
0
0
0
0
0
0
90
180
270
0
10
20
30
40
50
60
70
80
90
100
110
120
130
140
150
160
170
180
260.0
256.1
244.3
225.2
199.2
167.1
130.0
88.9
45.1
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
260.0
256.1
244.3
225.2
199.2
167.1
130.0
88.9
45.1
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (5, 5, 'flex.ldt', 3, CAST('Example Vendor
1
1
1
360
19
10
R-FX-5001
LED strip Flex
FX-5001
flex.ldt
2026-12-01/Catalogue
1000
10
3
1000
10
0
0
0
0
100
85
1
0
1
1
LED strip
1000
3000
90
10
0
0
0
0
0
0
0
0
0
0
0
0
10
20
30
40
50
60
70
80
90
100
110
120
130
140
150
160
170
180
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (6, 6, 'flex_profile.ldt', 3, CAST('Example Vendor
1
1
1
360
19
10
R-FX-5001-P
LED strip Flex in profile
FX-5001-P
flex_profile.ldt
2026-12-01/Catalogue
1000
16
10
1000
16
0
0
0
0
100
85
1
0
1
1
LED strip
900
3000
90
10
0
0
0
0
0
0
0
0
0
0
0
0
10
20
30
40
50
60
70
80
90
100
110
120
130
140
150
160
170
180
260.0
256.1
244.3
225.2
199.2
167.1
130.0
88.9
45.1
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (7, 7, 'flex_cover.ldt', 3, CAST('Example Vendor
1
1
1
360
19
10
R-FX-5001-PC
LED strip Flex with cover
FX-5001-PC
flex_cover.ldt
2026-12-01/Catalogue
1000
16
14
1000
16
0
0
0
0
100
85
1
0
1
1
LED strip
800
3000
90
10
0
0
0
0
0
0
0
0
0
0
0
0
10
20
30
40
50
60
70
80
90
100
110
120
130
140
150
160
170
180
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (8, 8, 'aura2.ldt', 3, CAST('Example Vendor
1
0
4
90
19
10
R-DA-1002
Downlight Aura 1002
DA-1002
aura2.ldt
2026-12-01/Catalogue
200
200
80
200
200
0
0
0
0
100
85
1
0
1
1
LED 30W
3000
4000
90
30
0
0
0
0
0
0
0
0
0
0
0
90
180
270
0
10
20
30
40
50
60
70
80
90
100
110
120
130
140
150
160
170
180
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
300.0
294.5
278.4
252.4
217.9
176.5
130.6
82.8
36.7
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
0.0
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (30, 30, 'mounting.txt', 2, CAST('Mounting instructions: cut the ceiling, connect, clip in.
' AS BLOB), NULL);
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (10, 10, 'picture10.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000000F49444154789C63388103300C2D09009C2E9601A1E932E30000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000000F49444154789C63388103300C2D09009C2E9601A1E932E30000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (11, 11, 'picture11.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63D8B2E50E56C430B424009E109101AD8A0D4D0000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63D8B2E50E56C430B424009E109101AD8A0D4D0000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (12, 12, 'picture12.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63B8B3650B56C430B42400B210910107B588C50000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63B8B3650B56C430B42400B210910107B588C50000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (13, 13, 'picture13.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63D872670B56C430B42400A8109101988643B10000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63D872670B56C430B42400A8109101988643B10000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (14, 14, 'picture14.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63B873670156C430B42400AB2E96015863BC2A0000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63B873670156C430B42400AB2E96015863BC2A0000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (15, 15, 'picture15.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63F870A2022B62185A1200D1F28C01FAEF2D340000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63F870A2022B62185A1200D1F28C01FAEF2D340000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (16, 16, 'picture16.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000000F49444154789C63A8C00118869604002AD55A015DFC02F50000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000000F49444154789C63A8C00118869604002AD55A015DFC02F50000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (17, 17, 'picture17.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000000F49444154789C6388C2011886960400604E43816EF6A5BC0000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000000F49444154789C6388C2011886960400604E43816EF6A5BC0000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (20, 20, 'picture20.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C6390B3A9C08A18869604006D743481D986FE780000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C6390B3A9C08A18869604006D743481D986FE780000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (21, 21, 'picture21.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000000F49444154789C63588003300C2D0900E37A7801D02169EF0000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000000F49444154789C63588003300C2D0900E37A7801D02169EF0000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (40, 40, 'picture40.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63F8F5EC0456C430B424007926AA0188EA8FE80000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63F8F5EC0456C430B424007926AA0188EA8FE80000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (41, 41, 'picture41.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C6338F1EC1756C430B424006026AA01909C47B20000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C6338F1EC1756C430B424006026AA01909C47B20000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (42, 42, 'picture42.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C6338F1EB0456C430B424007E79A28121574CFE0000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C6338F1EB0456C430B424007E79A28121574CFE0000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (43, 43, 'picture43.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C637876E21756C430B4240067A6AA0199EF632B0000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C637876E21756C430B4240067A6AA0199EF632B0000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (44, 44, 'picture44.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63F8F5EB0456C430B424006D44AF01152D4DA40000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63F8F5EB0456C430B424006D44AF01152D4DA40000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (45, 45, 'picture45.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C633871E21756C430B4240071F9A28192D6FA640000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C633871E21756C430B4240071F9A28192D6FA640000000049454E44AE426082');
INSERT INTO File (Id, FileContentId, FileName, NodeSubType, Content, ReducedContent) VALUES (46, 46, 'picture46.png', 1, X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63F875E91256C430B424007C97A7815D344A1F0000000049454E44AE426082', X'89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001149444154789C63F875E91256C430B424007C97A7815D344A1F0000000049454E44AE426082');
INSERT INTO ManufacturerInfo VALUES (1, 'Example Vendor', 'https://example.com', 20);

INSERT INTO Article VALUES (1, 1, 10, 'Downlight', 'IK06', 0.2, 0.2, 0.08, 0.2);
INSERT INTO Article VALUES (2, 2, 11, 'Downlight', 'IK04', 0.25, 0.25, 0.1, 0.25);
INSERT INTO Article VALUES (3, 3, 12, 'Spotlight', '', 0.08, 0.08, 0.12, 0);
INSERT INTO Article VALUES (4, 4, 13, 'Linear luminaire', 'IK08', 1.2, 0.06, 0.07, 0);
INSERT INTO Article VALUES (5, 5, 14, 'Floodlight', 'IK08', 0.3, 0.25, 0.1, 0);
INSERT INTO Article VALUES (6, 6, 15, 'LED strip', '', 1.0, 0.01, 0.003, 0);

-- Texts: default (0) and English (2057) and German (1031) complete; French (1036) incomplete.
INSERT INTO ArticleInformation VALUES
 (1, 0, 0, 'Downlight Aura 1001'), (1, 0, 1, 'DA-1001'), (1, 0, 2, 'Recessed downlight with three equipments to choose from.'),
 (2, 0, 0, 'Downlight Aura 1002'), (2, 0, 1, 'DA-1002'), (2, 0, 2, 'Recessed downlight, high output.'),
 (3, 0, 0, 'Spot Beam 2001'), (3, 0, 1, 'SB-2001'), (3, 0, 2, 'Adjustable spotlight with a narrow beam.'),
 (4, 0, 0, 'Linear Lumo 3001'), (4, 0, 1, 'LL-3001'), (4, 0, 2, 'Suspended linear luminaire.'),
 (5, 0, 0, 'Flood Terra 4001'), (5, 0, 1, 'FT-4001'), (5, 0, 2, 'Floodlight for facades.'),
 (6, 0, 0, 'LED strip Flex 5001'), (6, 0, 1, 'FX-5001'), (6, 0, 2, 'LED strip, cut to length, with profiles and covers.'),
 (1, 2057, 0, 'Downlight Aura 1001'), (1, 2057, 1, 'DA-1001'), (1, 2057, 2, 'Recessed downlight with three equipments to choose from.'),
 (2, 2057, 0, 'Downlight Aura 1002'), (2, 2057, 1, 'DA-1002'), (2, 2057, 2, 'Recessed downlight, high output.'),
 (3, 2057, 0, 'Spot Beam 2001'), (3, 2057, 1, 'SB-2001'), (3, 2057, 2, 'Adjustable spotlight with a narrow beam.'),
 (4, 2057, 0, 'Linear Lumo 3001'), (4, 2057, 1, 'LL-3001'), (4, 2057, 2, 'Suspended linear luminaire.'),
 (5, 2057, 0, 'Flood Terra 4001'), (5, 2057, 1, 'FT-4001'), (5, 2057, 2, 'Floodlight for facades.'),
 (6, 2057, 0, 'LED strip Flex 5001'), (6, 2057, 1, 'FX-5001'), (6, 2057, 2, 'LED strip, cut to length, with profiles and covers.'),
 (1, 1031, 0, 'Einbauleuchte Aura 1001'), (1, 1031, 1, 'DA-1001'), (1, 1031, 2, 'Einbau-Downlight mit drei Bestückungen zur Wahl.'),
 (2, 1031, 0, 'Einbauleuchte Aura 1002'), (2, 1031, 1, 'DA-1002'), (2, 1031, 2, 'Einbau-Downlight, hohe Leistung.'),
 (3, 1031, 0, 'Strahler Beam 2001'), (3, 1031, 1, 'SB-2001'), (3, 1031, 2, 'Schwenkbarer Strahler, eng strahlend.'),
 (4, 1031, 0, 'Lichtband Lumo 3001'), (4, 1031, 1, 'LL-3001'), (4, 1031, 2, 'Abgehängte Linearleuchte.'),
 (5, 1031, 0, 'Fluter Terra 4001'), (5, 1031, 1, 'FT-4001'), (5, 1031, 2, 'Fluter für Fassaden.'),
 (6, 1031, 0, 'LED-Band Flex 5001'), (6, 1031, 1, 'FX-5001'), (6, 1031, 2, 'LED-Band, auf Länge geschnitten, mit Profilen und Abdeckungen.'),
 (1, 1036, 0, 'Downlight encastré Aura 1001'), (1, 1036, 1, 'DA-1001'),
 (2, 1036, 0, 'Downlight encastré Aura 1002');

INSERT INTO AdditionalInfo VALUES
 (1, NULL, 'AdditionalText3', 'https://example.com/products/DA-1001'), (1, NULL, 'AdditionalText4', '50000 h'),
 (1, NULL, 'AdditionalPicture1', '21'), (1, NULL, 'AdditionalFile1', '30'),
 (2, NULL, 'AdditionalText4', '60000 h'), (4, NULL, 'AdditionalText3', 'https://example.com/products/LL-3001'),
 (6, NULL, 'AdditionalText1', '100'), (6, NULL, 'AdditionalText2', '5000'),
 (NULL, 301, 'AdditionalText1', '10'), (NULL, 301, 'AdditionalText2', '16'),
 (NULL, 302, 'AdditionalText1', '4'), (NULL, 302, 'AdditionalText2', '16');

INSERT INTO DesignCriterion VALUES
 (1, 'MountingPlace', 'Ceiling'), (1, 'MountingType', 'Recessed'), (1, 'Adjustability', 'Fixed'), (1, 'Shape', 'Round'),
 (1, 'Protection', 'IP44'), (1, 'Controlable', 'DALI'), (1, 'LightDistribution', 'Direct'),
 (2, 'MountingPlace', 'Ceiling'), (2, 'MountingType', 'Recessed'), (2, 'Adjustability', 'Fixed'), (2, 'Shape', 'Round'),
 (2, 'Protection', 'IP20'), (2, 'Controlable', 'Switchable'), (2, 'LightDistribution', 'Direct'),
 (3, 'MountingPlace', 'Ceiling'), (3, 'MountingType', 'Surface'), (3, 'Adjustability', 'Adjustable'), (3, 'Shape', 'Round'),
 (3, 'Protection', 'IP20'), (3, 'Controlable', 'DALI'), (3, 'LightDistribution', 'Direct'),
 (4, 'MountingPlace', 'Ceiling'), (4, 'MountingType', 'Suspended'), (4, 'Adjustability', 'Fixed'), (4, 'Shape', 'Linear'),
 (4, 'Protection', 'IP20'), (4, 'Controlable', 'DALI'), (4, 'LightDistribution', 'Direct/Indirect'),
 (5, 'MountingPlace', 'Wall'), (5, 'MountingType', 'Surface'), (5, 'Adjustability', 'Adjustable'), (5, 'Shape', 'Rectangular'),
 (5, 'Protection', 'IP66'), (5, 'Controlable', 'Switchable'), (5, 'LightDistribution', 'Asymmetric'),
 (6, 'MountingPlace', 'Ceiling'), (6, 'MountingPlace', 'Wall'), (6, 'MountingType', 'Surface'), (6, 'Adjustability', 'Fixed'),
 (6, 'Shape', 'Linear'), (6, 'Protection', 'IP20'), (6, 'Controlable', 'DALI'), (6, 'LightDistribution', 'Direct');

INSERT INTO Mounting VALUES (1, 'Recessed'), (2, 'Recessed'), (3, 'Surface'), (3, 'Track'), (4, 'Suspended'), (5, 'Surface'), (6, 'Surface');

-- Group1 application (level 1), Group2 product type (level 2; LED strips have sort number 9),
-- Group3 product family, Group4 mounting, Group5 environment, Group6 control.
INSERT INTO GroupElement VALUES
 (201, 'Group1', 1, 40), (202, 'Group1', 2, 41), (203, 'Group1', 3, 42),
 (211, 'Group2', 1, 43), (212, 'Group2', 2, 44), (213, 'Group2', 3, 45), (214, 'Group2', 4, 46), (219, 'Group2', 9, 15),
 (221, 'Group3', 1, 10), (222, 'Group3', 2, 12), (223, 'Group3', 3, 13), (224, 'Group3', 4, 14), (225, 'Group3', 5, 15),
 (231, 'Group4', 1, 0), (232, 'Group4', 2, 0), (233, 'Group4', 3, 0),
 (241, 'Group5', 1, 0), (242, 'Group5', 2, 0),
 (251, 'Group6', 1, 0), (252, 'Group6', 2, 0);
INSERT INTO GroupElementName VALUES
 (201, 0, 'Office'), (202, 0, 'Retail'), (203, 0, 'Outdoor'),
 (211, 0, 'Downlights'), (212, 0, 'Spotlights'), (213, 0, 'Linear luminaires'), (214, 0, 'Floodlights'), (219, 0, 'LED strips'),
 (221, 0, 'Aura'), (222, 0, 'Beam'), (223, 0, 'Lumo'), (224, 0, 'Terra'), (225, 0, 'Flex'),
 (231, 0, 'Recessed'), (232, 0, 'Surface mounted'), (233, 0, 'Suspended'),
 (241, 0, 'Indoor'), (242, 0, 'Outdoor'), (251, 0, 'DALI'), (252, 0, 'Switchable'),
 (201, 1031, 'Büro'), (202, 1031, 'Verkauf'), (203, 1031, 'Außen'),
 (211, 1031, 'Downlights'), (212, 1031, 'Strahler'), (213, 1031, 'Linearleuchten'), (214, 1031, 'Fluter'), (219, 1031, 'LED-Bänder'),
 (231, 1031, 'Einbau'), (232, 1031, 'Anbau'), (233, 1031, 'Abgehängt'),
 (241, 1031, 'Innen'), (242, 1031, 'Außen'), (251, 1031, 'DALI'), (252, 1031, 'Schaltbar');
INSERT INTO ArticleGroupElement VALUES
 (1, 201), (1, 211), (1, 221), (1, 231), (1, 241), (1, 251),
 (2, 201), (2, 202), (2, 211), (2, 221), (2, 231), (2, 241), (2, 252),
 (3, 202), (3, 212), (3, 222), (3, 232), (3, 241), (3, 251),
 (4, 201), (4, 213), (4, 223), (4, 233), (4, 241), (4, 251),
 (5, 203), (5, 214), (5, 224), (5, 232), (5, 242), (5, 252),
 (6, 201), (6, 202), (6, 219), (6, 225), (6, 232), (6, 241), (6, 251);

INSERT INTO Region VALUES (1, 'Europe'), (2, 'Asia');
INSERT INTO ArticleRegion VALUES (1, 1), (1, 2), (2, 1), (3, 2), (4, 1), (4, 2), (5, 1), (6, 1), (6, 2);

INSERT INTO Leo VALUES
 (101, 1, 1, 0.85, 0.18, 0.18, 0, 0), (102, 2, 8, 0.85, 0.22, 0.22, 0, 0), (103, 3, 2, 0.9, 0.05, 0.05, 0, 0),
 (104, 4, 3, 0.85, 1.18, 0.05, 0, 0), (105, 5, 4, 0.8, 0.28, 0.2, 0, 0), (106, 6, 5, 1.0, 0.01, 1.0, 0, 0);
INSERT INTO Lamp VALUES
 (1, 'LED 20W 3000K', 2000, 20, '3000', 80, 'LED', 'GX53', '#FFE0B0'),
 (2, 'LED 20W 4000K', 2100, 20, '4000', 80, 'LED', 'GX53', '#FFF4E0'),
 (3, 'LED 22W 4000K CRI90', 2000, 22, '4000', 90, 'LED', 'GX53', '#FFF4E0'),
 (4, 'LED 30W 4000K', 3000, 30, '4000', 90, 'LED', 'integrated', '#FFF4E0'),
 (5, 'LED 15W 3000K', 1200, 15, '3000', 90, 'LED', 'GU10', '#FFE0B0'),
 (6, 'LED 36W 4000K', 4200, 36, '4000', 80, 'LED', 'integrated', '#FFF4E0'),
 (7, 'LED 50W 4000K', 6000, 50, '4000', 70, 'LED', 'integrated', '#FFF4E0'),
 (8, 'LED strip 10W/m 3000K', 1000, 10, '3000', 90, 'LED strip', 'none', '#FFD8A0');
INSERT INTO Equipment VALUES
 (1011, 101, 1, 1, 22, 1), (1012, 101, 2, 1, 22, 2), (1013, 101, 3, 1, 24, 3), (1021, 102, 4, 1, 33, 1),
 (1031, 103, 5, 1, 16, 1), (1041, 104, 6, 1, 38, 1), (1051, 105, 7, 1, 53, 1), (1061, 106, 8, 1, 10, 1);

INSERT INTO Accessory VALUES (301, 'Profile P16', 'AC-P16', 16, 'Profile', 0.9), (302, 'Cover opal', 'AC-C16', 17, 'Cover', 0.8);
INSERT INTO AccessoryCombi VALUES (401, 6), (402, 6);
INSERT INTO AccessoryCombiItem VALUES (401, 301), (402, 301), (402, 302);
INSERT INTO Modification VALUES (501, 6, 401, 106), (502, 6, 402, -1), (503, 6, 0, 106), (504, 6, 0, 0);
INSERT INTO ModificationMember VALUES (502, 503), (502, 504);
INSERT INTO ModificationFile VALUES (501, 6), (503, 7);
INSERT INTO ModificationInformation VALUES
 (501, 0, 0, 'LED strip Flex in profile'), (501, 0, 1, 'FX-5001-P'), (501, 0, 2, 'LED strip Flex in the profile P16.'),
 (501, 1031, 0, 'LED-Band Flex im Profil'), (501, 1031, 1, 'FX-5001-P'), (501, 1031, 2, 'LED-Band Flex im Profil P16.'),
 (503, 0, 0, 'LED strip Flex with cover'), (503, 0, 1, 'FX-5001-PC'), (503, 0, 2, 'LED strip Flex in the profile P16 with opal cover.'),
 (503, 1031, 0, 'LED-Band Flex mit Abdeckung'), (503, 1031, 1, 'FX-5001-PC'), (503, 1031, 2, 'LED-Band Flex im Profil P16 mit opaler Abdeckung.');
