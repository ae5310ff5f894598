-- The tests' vocabulary: two code systems; in CS1 a hasPart hierarchy BODY > LIMB > ARM > HAND and
-- LIMB > LEG, designations in English and French, a retired concept and other properties.
DELETE FROM ASSOCIATION_QUALIFIER;
DELETE FROM ASSOCIATION;
DELETE FROM PROPERTY;
DELETE FROM CONCEPT;
DELETE FROM CODE_SYSTEM;
INSERT INTO CODE_SYSTEM VALUES ('CS1', 'Anatomy', 'Anatomy of the body', 'Free to use', '2026'), ('CS2', 'Colors', NULL, NULL, NULL);
INSERT INTO CONCEPT VALUES ('CS1', 'BODY', 'active'), ('CS1', 'LIMB', 'active'), ('CS1', 'ARM', 'active'), ('CS1', 'LEG', 'active'),
	('CS1', 'HAND', 'active'), ('CS1', 'TAIL', 'retired'), ('CS2', 'RED', 'active'), ('CS2', 'PINK', 'active');
INSERT INTO PROPERTY (CODE_SYSTEM_ID, CONCEPT_CODE, PROPERTY_CODE, PROPERTY_VALUE, LANGUAGE_CODE, MIME_TYPE_CODE, IS_PREFERRED) VALUES
	('CS1', 'BODY', 'designation', 'Human body', 'en', NULL, 0), ('CS1', 'BODY', 'designation', 'Body', 'en', NULL, 1),
	('CS1', 'BODY', 'designation', 'Corps', 'fr', NULL, 1), ('CS1', 'BODY', 'image', 'body.png', NULL, 'image/png', 0),
	('CS1', 'LIMB', 'designation', 'Limb', 'en', NULL, 1), ('CS1', 'LIMB', 'designation', 'Membre', 'fr', NULL, 1),
	('CS1', 'ARM', 'designation', 'Arm', 'en', NULL, 1), ('CS1', 'ARM', 'designation', 'Bras', 'fr', NULL, 1),
	('CS1', 'ARM', 'definition', 'Upper limb', 'en', 'text/plain', 0),
	('CS1', 'LEG', 'designation', 'Leg', 'en', NULL, 1), ('CS1', 'LEG', 'designation', 'Jambe', 'fr', NULL, 1),
	('CS1', 'LEG', 'definition', 'Lower limb', 'en', 'text/plain', 0),
	('CS1', 'HAND', 'designation', 'Hand', 'en', NULL, 1), ('CS1', 'TAIL', 'designation', 'Tail', 'en', NULL, 1),
	('CS2', 'RED', 'designation', 'Red', 'en', NULL, 1), ('CS2', 'RED', 'designation', 'Rot', 'de', NULL, 1),
	('CS2', 'PINK', 'designation', 'Pink', 'en', NULL, 1);
INSERT INTO ASSOCIATION VALUES (1, 'hasPart', 'CS1', 'BODY', 'CS1', 'LIMB'), (2, 'hasPart', 'CS1', 'LIMB', 'CS1', 'ARM'),
	(3, 'hasPart', 'CS1', 'LIMB', 'CS1', 'LEG'), (4, 'hasPart', 'CS1', 'ARM', 'CS1', 'HAND'), (5, 'lighterOf', 'CS2', 'PINK', 'CS2', 'RED');
INSERT INTO ASSOCIATION_QUALIFIER VALUES (1, 'essential'), (2, 'essential'), (2, 'paired'), (3, 'paired'), (4, 'essential'), (4, 'paired');
