-- The coding systems database: the tables, and the stored procedures that CodingSystemsDAL calls,
-- each named after the DataSet that it fills, one result set for each of its tables, in order.

CREATE TABLE CODE_SYSTEM (
	CODE_SYSTEM_ID VARCHAR(64) PRIMARY KEY,
	CODE_SYSTEM_NAME VARCHAR(128) NOT NULL UNIQUE,
	FULL_NAME VARCHAR(255),
	COPYRIGHT TEXT,
	REPRESENTS_VERSION VARCHAR(64)
);

CREATE TABLE CONCEPT (
	CODE_SYSTEM_ID VARCHAR(64) NOT NULL REFERENCES CODE_SYSTEM (CODE_SYSTEM_ID),
	CONCEPT_CODE VARCHAR(64) NOT NULL,
	CONCEPT_STATUS_CODE VARCHAR(32) NOT NULL DEFAULT 'active',
	PRIMARY KEY (CODE_SYSTEM_ID, CONCEPT_CODE)
);

-- A concept's properties; its designations are the rows whose PROPERTY_CODE is 'designation'
-- (VAPI_CONSTS.designationCode).
CREATE TABLE PROPERTY (
	ID INT AUTO_INCREMENT PRIMARY KEY,
	CODE_SYSTEM_ID VARCHAR(64) NOT NULL,
	CONCEPT_CODE VARCHAR(64) NOT NULL,
	PROPERTY_CODE VARCHAR(64) NOT NULL,
	PROPERTY_VALUE TEXT NOT NULL,
	LANGUAGE_CODE VARCHAR(16),
	MIME_TYPE_CODE VARCHAR(64),
	IS_PREFERRED BOOLEAN NOT NULL DEFAULT FALSE,
	FOREIGN KEY (CODE_SYSTEM_ID, CONCEPT_CODE) REFERENCES CONCEPT (CODE_SYSTEM_ID, CONCEPT_CODE)
);

-- A relationship (ASSOCIATION) from a source concept to a target concept; it belongs to the
-- source's code system.
CREATE TABLE ASSOCIATION (
	ID INT AUTO_INCREMENT PRIMARY KEY,
	ASSOCIATION VARCHAR(64) NOT NULL,
	SOURCE_CODE_SYSTEM_ID VARCHAR(64) NOT NULL,
	SOURCE_CONCEPT_CODE VARCHAR(64) NOT NULL,
	TARGET_CODE_SYSTEM_ID VARCHAR(64) NOT NULL,
	TARGET_CONCEPT_CODE VARCHAR(64) NOT NULL,
	FOREIGN KEY (SOURCE_CODE_SYSTEM_ID, SOURCE_CONCEPT_CODE) REFERENCES CONCEPT (CODE_SYSTEM_ID, CONCEPT_CODE),
	FOREIGN KEY (TARGET_CODE_SYSTEM_ID, TARGET_CONCEPT_CODE) REFERENCES CONCEPT (CODE_SYSTEM_ID, CONCEPT_CODE)
);

CREATE TABLE ASSOCIATION_QUALIFIER (
	ASSOCIATION_ID INT NOT NULL REFERENCES ASSOCIATION (ID),
	QUALIFIER VARCHAR(64) NOT NULL,
	PRIMARY KEY (ASSOCIATION_ID, QUALIFIER)
);

-- The codes that a code system uses, by KIND: LANGUAGE, PROPERTY, MIME_TYPE, RELATION and
-- RELATION_QUALIFIER.
CREATE VIEW CODE_SYSTEM_CODE AS
	SELECT CODE_SYSTEM_ID, 'LANGUAGE' AS KIND, LANGUAGE_CODE AS CODE FROM PROPERTY WHERE LANGUAGE_CODE IS NOT NULL
	UNION SELECT CODE_SYSTEM_ID, 'PROPERTY', PROPERTY_CODE FROM PROPERTY
	UNION SELECT CODE_SYSTEM_ID, 'MIME_TYPE', MIME_TYPE_CODE FROM PROPERTY WHERE MIME_TYPE_CODE IS NOT NULL
	UNION SELECT SOURCE_CODE_SYSTEM_ID, 'RELATION', ASSOCIATION FROM ASSOCIATION
	UNION SELECT a.SOURCE_CODE_SYSTEM_ID, 'RELATION_QUALIFIER', q.QUALIFIER FROM ASSOCIATION_QUALIFIER q JOIN ASSOCIATION a ON a.ID = q.ASSOCIATION_ID;

DELIMITER //

CREATE FUNCTION IS_USED(p_code_system_id VARCHAR(64), p_kind VARCHAR(32), p_code VARCHAR(255)) RETURNS BOOLEAN READS SQL DATA
	RETURN EXISTS (SELECT 1 FROM CODE_SYSTEM_CODE WHERE CODE_SYSTEM_ID = p_code_system_id AND KIND = p_kind AND CODE = p_code)
//

-- The 1-based position of the first item of a comma-joined list that the code system does not use
-- as p_kind; 0 when it uses them all, or the list is empty or null.
CREATE FUNCTION UNUSED_POSITION(p_code_system_id VARCHAR(64), p_kind VARCHAR(32), p_list TEXT) RETURNS INT READS SQL DATA
BEGIN
	DECLARE i INT DEFAULT 1;
	WHILE p_list <> '' AND i <= 1 + LENGTH(p_list) - LENGTH(REPLACE(p_list, ',', '')) DO
		IF NOT IS_USED(p_code_system_id, p_kind, SUBSTRING_INDEX(SUBSTRING_INDEX(p_list, ',', i), ',', -1)) THEN
			RETURN i;
		END IF;
		SET i = i + 1;
	END WHILE;
	RETURN 0;
END //

CREATE FUNCTION IS_CODE_SYSTEM(p_code_system_id VARCHAR(64)) RETURNS BOOLEAN READS SQL DATA
	RETURN EXISTS (SELECT 1 FROM CODE_SYSTEM WHERE CODE_SYSTEM_ID = p_code_system_id)
//

CREATE FUNCTION IS_CONCEPT(p_code_system_id VARCHAR(64), p_concept_code VARCHAR(64)) RETURNS BOOLEAN READS SQL DATA
	RETURN EXISTS (SELECT 1 FROM CONCEPT WHERE CODE_SYSTEM_ID = p_code_system_id AND CONCEPT_CODE = p_concept_code)
//

-- Whether p_value matches p_text under the algorithm named, one of VAPI_CONSTS.supportedMatchAlgorithms,
-- without regard to case; null for any other name.
CREATE FUNCTION TEXT_MATCHES(p_value TEXT, p_text TEXT, p_algorithm VARCHAR(64)) RETURNS BOOLEAN DETERMINISTIC
	RETURN CASE p_algorithm
		WHEN 'equalsIgnoreCase' THEN LOWER(p_value) = LOWER(p_text)
		WHEN 'startsWithIgnoreCase' THEN LOCATE(LOWER(p_text), LOWER(p_value)) = 1
		WHEN 'containsIgnoreCase' THEN LOCATE(LOWER(p_text), LOWER(p_value)) > 0
	END
//

-- The error of a search: 2 unknown code system, 3 a language that it does not use, 8 an unknown
-- match algorithm, 11 an empty or null match text; 0 for none.
CREATE FUNCTION SEARCH_ERROR(p_code_system_id VARCHAR(64), p_text TEXT, p_algorithm VARCHAR(64), p_language VARCHAR(16)) RETURNS INT READS SQL DATA
	RETURN CASE
		WHEN NOT IS_CODE_SYSTEM(p_code_system_id) THEN 2
		WHEN p_language IS NOT NULL AND NOT IS_USED(p_code_system_id, 'LANGUAGE', p_language) THEN 3
		WHEN TEXT_MATCHES('', '', p_algorithm) IS NULL THEN 8
		WHEN COALESCE(p_text, '') = '' THEN 11
		ELSE 0
	END
//

-- Whether a PROPERTY row passes the filters: a property code and a mime type in the comma-joined
-- lists, the language, and a value that matches the text; an empty or null filter passes all.
CREATE FUNCTION PROPERTY_MATCHES(p_property_code VARCHAR(64), p_value TEXT, p_language_code VARCHAR(16), p_mime_type_code VARCHAR(64),
		p_properties TEXT, p_text TEXT, p_algorithm VARCHAR(64), p_language VARCHAR(16), p_mime_types TEXT) RETURNS BOOLEAN DETERMINISTIC
	RETURN (COALESCE(p_properties, '') = '' OR FIND_IN_SET(p_property_code, p_properties) > 0)
		AND (COALESCE(p_mime_types, '') = '' OR FIND_IN_SET(p_mime_type_code, p_mime_types) > 0)
		AND (p_language IS NULL OR p_language_code = p_language)
		AND (p_text IS NULL OR TEXT_MATCHES(p_value, p_text, p_algorithm))
//

-- The ID of the concept's preferred designation in the language (in any language when it is
-- null), else of its first designation in it; null when it has none.
CREATE FUNCTION DESIGNATION_ID(p_code_system_id VARCHAR(64), p_concept_code VARCHAR(64), p_language VARCHAR(16)) RETURNS INT READS SQL DATA
	RETURN (SELECT ID FROM PROPERTY
		WHERE CODE_SYSTEM_ID = p_code_system_id AND CONCEPT_CODE = p_concept_code AND PROPERTY_CODE = 'designation'
			AND (p_language IS NULL OR LANGUAGE_CODE = p_language)
		ORDER BY IS_PREFERRED DESC, ID LIMIT 1)
//

-- CODE_SYSTEM_FILTR: the code systems, at most p_size_limit of them (0 for no limit), narrowed to
-- an id and a name where those are given.
CREATE PROCEDURE CodeSystemFiltr(p_size_limit INT, p_code_system_id VARCHAR(64), p_code_system_name VARCHAR(128))
BEGIN
	SET p_size_limit = IF(p_size_limit > 0, p_size_limit, 2147483647);
	SELECT CODE_SYSTEM_ID, CODE_SYSTEM_NAME, COPYRIGHT, REPRESENTS_VERSION FROM CODE_SYSTEM
	WHERE (p_code_system_id IS NULL OR CODE_SYSTEM_ID = p_code_system_id)
		AND (p_code_system_name IS NULL OR CODE_SYSTEM_NAME = p_code_system_name)
	ORDER BY CODE_SYSTEM_ID LIMIT p_size_limit;
END //

-- CODE_SYSTEM (ERROR_CODE 1 when a given id and name name different code systems, 2 when no code
-- system has the id, or the name where no id is given; a missing full name or copyright is ''),
-- then the codes that it uses.
CREATE PROCEDURE CodeSystem(p_code_system_id VARCHAR(64), p_code_system_name VARCHAR(128))
BEGIN
	DECLARE v_id VARCHAR(64);
	SET v_id = (SELECT CODE_SYSTEM_ID FROM CODE_SYSTEM
		WHERE IF(TRIM(p_code_system_id) = '', CODE_SYSTEM_NAME = p_code_system_name, CODE_SYSTEM_ID = p_code_system_id));
	SELECT CASE WHEN v_id IS NULL THEN 2 WHEN TRIM(p_code_system_name) <> '' AND CODE_SYSTEM_NAME <> p_code_system_name THEN 1 ELSE 0 END AS ERROR_CODE,
		CODE_SYSTEM_ID, CODE_SYSTEM_NAME, COALESCE(FULL_NAME, '') AS FULL_NAME, COALESCE(COPYRIGHT, '') AS COPYRIGHT, REPRESENTS_VERSION
	FROM (SELECT 1) one LEFT JOIN CODE_SYSTEM ON CODE_SYSTEM_ID = v_id;
	SELECT CODE FROM CODE_SYSTEM_CODE WHERE CODE_SYSTEM_ID = v_id AND KIND = 'LANGUAGE' ORDER BY CODE;
	SELECT CODE FROM CODE_SYSTEM_CODE WHERE CODE_SYSTEM_ID = v_id AND KIND = 'RELATION' ORDER BY CODE;
	SELECT CODE FROM CODE_SYSTEM_CODE WHERE CODE_SYSTEM_ID = v_id AND KIND = 'PROPERTY' ORDER BY CODE;
	SELECT CODE FROM CODE_SYSTEM_CODE WHERE CODE_SYSTEM_ID = v_id AND KIND = 'MIME_TYPE' ORDER BY CODE;
	SELECT CODE FROM CODE_SYSTEM_CODE WHERE CODE_SYSTEM_ID = v_id AND KIND = 'RELATION_QUALIFIER' ORDER BY CODE;
END //

-- CONCEPT_CODE_VALID: ERROR_CODE 2 for an unknown code system, else IS_VALID.
CREATE PROCEDURE ConceptCodeValid(p_concept_code VARCHAR(64), p_code_system_id VARCHAR(64), p_active_only BOOLEAN)
BEGIN
	SELECT IF(IS_CODE_SYSTEM(p_code_system_id), 0, 2) AS ERROR_CODE,
		EXISTS (SELECT 1 FROM CONCEPT WHERE CODE_SYSTEM_ID = p_code_system_id AND CONCEPT_CODE = p_concept_code
			AND (NOT p_active_only OR CONCEPT_STATUS_CODE = 'active')) AS IS_VALID;
END //

-- DESIGNATION: ERROR_CODE 2 unknown code system, 3 a language that it does not use, 4 unknown
-- concept, 5 no designation in the language; else the designation.
CREATE PROCEDURE Designation(p_concept_code VARCHAR(64), p_code_system_id VARCHAR(64), p_language VARCHAR(16))
BEGIN
	DECLARE v_id INT DEFAULT DESIGNATION_ID(p_code_system_id, p_concept_code, p_language);
	SELECT CASE
			WHEN NOT IS_CODE_SYSTEM(p_code_system_id) THEN 2
			WHEN p_language IS NOT NULL AND NOT IS_USED(p_code_system_id, 'LANGUAGE', p_language) THEN 3
			WHEN NOT IS_CONCEPT(p_code_system_id, p_concept_code) THEN 4
			WHEN v_id IS NULL THEN 5
			ELSE 0
		END AS ERROR_CODE, LANGUAGE_CODE, PROPERTY_VALUE AS TEXT
	FROM (SELECT 1) one LEFT JOIN PROPERTY ON ID = v_id;
END //

-- RELATED_CONCEPTS: ERROR_CODE 2 unknown code system, 7 a relationship that it does not use, 4 an
-- unknown source (ERROR_INFO 0) or target (1), 6 an unknown qualifier (ERROR_INFO its 1-based
-- position); else ARE_RELATED: whether associations of the relationship that carry every
-- qualifier lead from the source to the target, in one step when p_direct_only is set.
CREATE PROCEDURE RelatedConcepts(p_code_system_id VARCHAR(64), p_source_code VARCHAR(64), p_target_code VARCHAR(64), p_relationship VARCHAR(64),
	p_qualifiers TEXT, p_qualifier_count INT, p_direct_only BOOLEAN)
BEGIN
	DECLARE v_qualifier INT DEFAULT UNUSED_POSITION(p_code_system_id, 'RELATION_QUALIFIER', p_qualifiers);
	DECLARE v_error INT DEFAULT CASE
		WHEN NOT IS_CODE_SYSTEM(p_code_system_id) THEN 2
		WHEN NOT IS_USED(p_code_system_id, 'RELATION', p_relationship) THEN 7
		WHEN NOT IS_CONCEPT(p_code_system_id, p_source_code) OR NOT IS_CONCEPT(p_code_system_id, p_target_code) THEN 4
		WHEN v_qualifier > 0 THEN 6
		ELSE 0
	END;
	IF v_error <> 0 THEN
		SELECT v_error AS ERROR_CODE,
			CASE v_error WHEN 4 THEN IS_CONCEPT(p_code_system_id, p_source_code) WHEN 6 THEN v_qualifier END AS ERROR_INFO,
			NULL AS ARE_RELATED;
	ELSE
		SELECT 0 AS ERROR_CODE, NULL AS ERROR_INFO, EXISTS (
			WITH RECURSIVE QUALIFIED AS (
				SELECT a.SOURCE_CONCEPT_CODE, a.TARGET_CONCEPT_CODE FROM ASSOCIATION a
				WHERE a.SOURCE_CODE_SYSTEM_ID = p_code_system_id AND a.TARGET_CODE_SYSTEM_ID = p_code_system_id AND a.ASSOCIATION = p_relationship
					AND (SELECT COUNT(*) FROM ASSOCIATION_QUALIFIER q WHERE q.ASSOCIATION_ID = a.ID AND FIND_IN_SET(q.QUALIFIER, p_qualifiers) > 0) = p_qualifier_count
			), REACHED (CONCEPT_CODE) AS (
				SELECT TARGET_CONCEPT_CODE FROM QUALIFIED WHERE SOURCE_CONCEPT_CODE = p_source_code
				UNION SELECT q.TARGET_CONCEPT_CODE FROM REACHED r JOIN QUALIFIED q ON q.SOURCE_CONCEPT_CODE = r.CONCEPT_CODE WHERE NOT p_direct_only
			)
			SELECT 1 FROM REACHED WHERE CONCEPT_CODE = p_target_code
		) AS ARE_RELATED;
	END IF;
END //

-- The concepts of the code system with a property that passes the filters of PROPERTY_MATCHES,
-- active ones only when asked, at most p_size_limit of them (0 for no limit).
CREATE PROCEDURE FIND_CONCEPTS(p_code_system_id VARCHAR(64), p_text TEXT, p_algorithm VARCHAR(64), p_language VARCHAR(16), p_active_only BOOLEAN,
	p_properties TEXT, p_mime_types TEXT, p_size_limit INT)
BEGIN
	SET p_size_limit = IF(p_size_limit > 0, p_size_limit, 2147483647);
	SELECT DISTINCT c.CONCEPT_CODE FROM CONCEPT c JOIN PROPERTY p ON p.CODE_SYSTEM_ID = c.CODE_SYSTEM_ID AND p.CONCEPT_CODE = c.CONCEPT_CODE
	WHERE c.CODE_SYSTEM_ID = p_code_system_id AND (NOT p_active_only OR c.CONCEPT_STATUS_CODE = 'active')
		AND PROPERTY_MATCHES(p.PROPERTY_CODE, p.PROPERTY_VALUE, p.LANGUAGE_CODE, p.MIME_TYPE_CODE, p_properties, p_text, p_algorithm, p_language, p_mime_types)
	ORDER BY c.CONCEPT_CODE LIMIT p_size_limit;
END //

-- ERROR_TABLE (SEARCH_ERROR), then CONCEPTS_BY_DESIGNATION: the concepts with a matching designation.
CREATE PROCEDURE ConceptsByDesignation(p_code_system_id VARCHAR(64), p_text TEXT, p_algorithm VARCHAR(64), p_language VARCHAR(16), p_active_only BOOLEAN,
	p_size_limit INT)
BEGIN
	DECLARE v_error INT DEFAULT SEARCH_ERROR(p_code_system_id, p_text, p_algorithm, p_language);
	SELECT v_error AS ERROR_CODE, NULL AS ERROR_INFO, NULL AS DETAIL;
	IF v_error = 0 THEN
		CALL FIND_CONCEPTS(p_code_system_id, p_text, p_algorithm, p_language, p_active_only, 'designation', NULL, p_size_limit);
	END IF;
END //

-- ERROR_TABLE (SEARCH_ERROR, else 9 an unknown property, 10 an unknown mime type, ERROR_INFO its
-- 0-based position), then CONCEPTS: the concepts with a matching value of one of the properties.
CREATE PROCEDURE ConceptsByProperty(p_code_system_id VARCHAR(64), p_text TEXT, p_algorithm VARCHAR(64), p_language VARCHAR(16), p_active_only BOOLEAN,
	p_properties TEXT, p_mime_types TEXT, p_size_limit INT)
BEGIN
	DECLARE v_property INT DEFAULT UNUSED_POSITION(p_code_system_id, 'PROPERTY', p_properties);
	DECLARE v_mime_type INT DEFAULT UNUSED_POSITION(p_code_system_id, 'MIME_TYPE', p_mime_types);
	DECLARE v_error INT DEFAULT COALESCE(NULLIF(SEARCH_ERROR(p_code_system_id, p_text, p_algorithm, p_language), 0),
		IF(v_property > 0, 9, NULL), IF(v_mime_type > 0, 10, NULL), 0);
	SELECT v_error AS ERROR_CODE, CASE v_error WHEN 9 THEN v_property - 1 WHEN 10 THEN v_mime_type - 1 END AS ERROR_INFO, NULL AS DETAIL;
	IF v_error = 0 THEN
		CALL FIND_CONCEPTS(p_code_system_id, p_text, p_algorithm, p_language, p_active_only, p_properties, p_mime_types, p_size_limit);
	END IF;
END //

-- ERROR_TABLE (2 unknown code system, 4 unknown concept), then CONCEPT_INFO, PROPERTIES,
-- ASSOCIATION (the concept's relations, IS_SOURCE 1 where it is the source) and QUALIFIER.
CREATE PROCEDURE ConceptDescription(p_code_system_id VARCHAR(64), p_concept_code VARCHAR(64))
BEGIN
	DECLARE v_error INT DEFAULT CASE
		WHEN NOT IS_CODE_SYSTEM(p_code_system_id) THEN 2
		WHEN NOT IS_CONCEPT(p_code_system_id, p_concept_code) THEN 4
		ELSE 0
	END;
	SELECT v_error AS ERROR_CODE, NULL AS ERROR_INFO, NULL AS DETAIL;
	IF v_error = 0 THEN
		SELECT s.REPRESENTS_VERSION AS CODE_SYSTEM_VERSION, c.CONCEPT_STATUS_CODE FROM CONCEPT c JOIN CODE_SYSTEM s ON s.CODE_SYSTEM_ID = c.CODE_SYSTEM_ID
		WHERE c.CODE_SYSTEM_ID = p_code_system_id AND c.CONCEPT_CODE = p_concept_code;
		SELECT PROPERTY_CODE, PROPERTY_VALUE, LANGUAGE_CODE, MIME_TYPE_CODE, IS_PREFERRED FROM PROPERTY
		WHERE CODE_SYSTEM_ID = p_code_system_id AND CONCEPT_CODE = p_concept_code ORDER BY ID;
		SELECT ID AS ASSOCIATION_ID, ASSOCIATION, SOURCE_CODE_SYSTEM_ID, SOURCE_CONCEPT_CODE, TARGET_CODE_SYSTEM_ID, TARGET_CONCEPT_CODE,
			SOURCE_CODE_SYSTEM_ID = p_code_system_id AND SOURCE_CONCEPT_CODE = p_concept_code AS IS_SOURCE
		FROM ASSOCIATION
		WHERE (SOURCE_CODE_SYSTEM_ID = p_code_system_id AND SOURCE_CONCEPT_CODE = p_concept_code)
			OR (TARGET_CODE_SYSTEM_ID = p_code_system_id AND TARGET_CONCEPT_CODE = p_concept_code)
		ORDER BY ID;
		SELECT q.ASSOCIATION_ID, q.QUALIFIER FROM ASSOCIATION_QUALIFIER q JOIN ASSOCIATION a ON a.ID = q.ASSOCIATION_ID
		WHERE (a.SOURCE_CODE_SYSTEM_ID = p_code_system_id AND a.SOURCE_CONCEPT_CODE = p_concept_code)
			OR (a.TARGET_CODE_SYSTEM_ID = p_code_system_id AND a.TARGET_CONCEPT_CODE = p_concept_code)
		ORDER BY q.ASSOCIATION_ID, q.QUALIFIER;
	END IF;
END //

-- ERROR_TABLE (2 unknown code system, 4 unknown concept, 3 a language that the code system does not
-- use, 8 an unknown match algorithm where a text is given, 9 an unknown property with ERROR_INFO its
-- 1-based position, 10 an unknown mime type with ERROR_INFO its 0-based position), then PROPERTIES:
-- the concept's properties that pass the filters of PROPERTY_MATCHES, '' for a missing language or
-- mime type.
CREATE PROCEDURE ConceptProperties(p_code_system_id VARCHAR(64), p_concept_code VARCHAR(64), p_properties TEXT, p_text TEXT, p_algorithm VARCHAR(64),
	p_language VARCHAR(16), p_mime_types TEXT)
BEGIN
	DECLARE v_property INT DEFAULT UNUSED_POSITION(p_code_system_id, 'PROPERTY', p_properties);
	DECLARE v_mime_type INT DEFAULT UNUSED_POSITION(p_code_system_id, 'MIME_TYPE', p_mime_types);
	DECLARE v_error INT DEFAULT CASE
		WHEN NOT IS_CODE_SYSTEM(p_code_system_id) THEN 2
		WHEN NOT IS_CONCEPT(p_code_system_id, p_concept_code) THEN 4
		WHEN p_language IS NOT NULL AND NOT IS_USED(p_code_system_id, 'LANGUAGE', p_language) THEN 3
		WHEN p_text IS NOT NULL AND TEXT_MATCHES('', '', p_algorithm) IS NULL THEN 8
		WHEN v_property > 0 THEN 9
		WHEN v_mime_type > 0 THEN 10
		ELSE 0
	END;
	SELECT v_error AS ERROR_CODE, CASE v_error WHEN 9 THEN v_property WHEN 10 THEN v_mime_type - 1 END AS ERROR_INFO, NULL AS DETAIL;
	IF v_error = 0 THEN
		SELECT PROPERTY_CODE, PROPERTY_VALUE, COALESCE(LANGUAGE_CODE, '') AS LANGUAGE_CODE, COALESCE(MIME_TYPE_CODE, '') AS MIME_TYPE_CODE, IS_PREFERRED
		FROM PROPERTY
		WHERE CODE_SYSTEM_ID = p_code_system_id AND CONCEPT_CODE = p_concept_code
			AND PROPERTY_MATCHES(PROPERTY_CODE, PROPERTY_VALUE, LANGUAGE_CODE, MIME_TYPE_CODE, p_properties, p_text, p_algorithm, p_language, p_mime_types)
		ORDER BY ID;
	END IF;
END //

-- ERROR_TABLE (2 unknown code system, 3 a language that it does not use, 7 a relationship that it
-- does not use, 4 unknown concept, or for '@' no roots), then ASSOCIATION: the concept at LEVEL 0
-- and the concepts reached from it along the relationship in the direction asked, down to p_levels
-- levels, at most p_size_limit of them (0 for no limit); for '@', the roots at level 1. Then
-- DESIGNATION, each row's designation in the language, and QUALIFIER, the qualifiers of the
-- association by which it was reached. The five options are accepted and not used.
CREATE PROCEDURE ConceptExpansion(p_code_system_id VARCHAR(64), p_concept_code VARCHAR(64), p_relationship VARCHAR(64), p_source_to_target BOOLEAN,
	p_levels INT, p_language VARCHAR(16), p_size_limit INT, p_multiattributes_key TEXT,
	p_option_1 BOOLEAN, p_option_2 BOOLEAN, p_option_3 TEXT, p_option_4 TEXT, p_option_5 BOOLEAN)
BEGIN
	DECLARE v_error INT;
	-- EDGE: the associations of the relationship as steps FROM_CODE to TO_CODE in the direction
	-- asked, and steps without an association from '@' to the roots.
	CREATE OR REPLACE TEMPORARY TABLE EDGE (ID INT, FROM_CODE VARCHAR(64), TO_CODE VARCHAR(64));
	INSERT INTO EDGE
		SELECT ID, IF(p_source_to_target, SOURCE_CONCEPT_CODE, TARGET_CONCEPT_CODE), IF(p_source_to_target, TARGET_CONCEPT_CODE, SOURCE_CONCEPT_CODE)
		FROM ASSOCIATION
		WHERE SOURCE_CODE_SYSTEM_ID = p_code_system_id AND TARGET_CODE_SYSTEM_ID = p_code_system_id AND ASSOCIATION = p_relationship;
	INSERT INTO EDGE SELECT DISTINCT NULL, '@', e.FROM_CODE FROM EDGE e WHERE NOT EXISTS (SELECT 1 FROM EDGE t WHERE t.TO_CODE = e.FROM_CODE);
	SET v_error = CASE
		WHEN NOT IS_CODE_SYSTEM(p_code_system_id) THEN 2
		WHEN p_language IS NOT NULL AND NOT IS_USED(p_code_system_id, 'LANGUAGE', p_language) THEN 3
		WHEN NOT IS_USED(p_code_system_id, 'RELATION', p_relationship) THEN 7
		WHEN IF(p_concept_code = '@', NOT EXISTS (SELECT 1 FROM EDGE WHERE FROM_CODE = '@'), NOT IS_CONCEPT(p_code_system_id, p_concept_code)) THEN 4
		ELSE 0
	END;
	SET p_size_limit = IF(p_size_limit > 0, p_size_limit + 1, 2147483647);
	CREATE OR REPLACE TEMPORARY TABLE EXPANSION (ASSOCIATION_ID INT AUTO_INCREMENT PRIMARY KEY, CONCEPT_CODE VARCHAR(64), LEVEL INT, VIA INT);
	INSERT INTO EXPANSION (CONCEPT_CODE, LEVEL, VIA)
		WITH RECURSIVE WALK AS (
			SELECT CAST(p_concept_code AS VARCHAR(64)) AS CONCEPT_CODE, 0 AS LEVEL, CAST(NULL AS INT) AS VIA
			UNION ALL SELECT e.TO_CODE, w.LEVEL + 1, e.ID FROM WALK w JOIN EDGE e ON e.FROM_CODE = w.CONCEPT_CODE WHERE w.LEVEL < p_levels
		)
		SELECT CONCEPT_CODE, LEVEL, VIA FROM WALK ORDER BY LEVEL, CONCEPT_CODE LIMIT p_size_limit;

	SELECT v_error AS ERROR_CODE, NULL AS ERROR_INFO, NULL AS DETAIL;
	IF v_error = 0 THEN
		-- A row is expandable when one of its concept's steps leads to no row one level below it.
		SELECT x.ASSOCIATION_ID, x.CONCEPT_CODE, x.LEVEL,
			EXISTS (SELECT 1 FROM EDGE e WHERE e.FROM_CODE = x.CONCEPT_CODE
				AND NOT EXISTS (SELECT 1 FROM EXPANSION y WHERE y.VIA = e.ID AND y.LEVEL = x.LEVEL + 1)) AS IS_EXPANDABLE,
			NULL AS NODE, NULL AS NODE_LEVEL, NULL AS CONTEXT_MULTIATTRIBUTESKEY
		FROM EXPANSION x ORDER BY x.ASSOCIATION_ID;
		SELECT x.ASSOCIATION_ID, d.PROPERTY_VALUE AS VALUE
		FROM EXPANSION x LEFT JOIN PROPERTY d ON d.ID = DESIGNATION_ID(p_code_system_id, x.CONCEPT_CODE, p_language)
		ORDER BY x.ASSOCIATION_ID;
		SELECT x.ASSOCIATION_ID, q.QUALIFIER FROM EXPANSION x JOIN ASSOCIATION_QUALIFIER q ON q.ASSOCIATION_ID = x.VIA
		ORDER BY x.ASSOCIATION_ID, q.QUALIFIER;
	END IF;
END //

DELIMITER ;
