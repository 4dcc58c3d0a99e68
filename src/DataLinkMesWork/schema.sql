-- The tables and procedures that SqlCmdExcel (file store) and WriteExcelNPOI.ColumnSelect
-- (report header labels) call. Load it into each database of DataLinkMesWork.json; it can be
-- loaded again over itself. Inside the procedures, columns are named through the table alias,
-- since a bare name would mean the parameter of the same name.

CREATE TABLE IF NOT EXISTS 文件存储 (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    文件代码 VARCHAR(100) NOT NULL,
    文件名称 VARCHAR(200),
    文件后缀 VARCHAR(20),
    下载名称 VARCHAR(200),
    文件内容 LONGBLOB
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS 报表表头模板 (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    tableCode VARCHAR(100) NOT NULL,
    lable VARCHAR(200) NOT NULL,
    prop VARCHAR(200) NOT NULL
) DEFAULT CHARSET = utf8mb4;

DELIMITER //

CREATE OR REPLACE PROCEDURE _文件存储_增加(文件代码 VARCHAR(100), 文件名称 VARCHAR(200), 文件后缀 VARCHAR(20), 下载名称 VARCHAR(200), 文件内容 LONGBLOB)
BEGIN
    INSERT INTO 文件存储 (文件代码, 文件名称, 文件后缀, 下载名称, 文件内容)
    VALUES (文件代码, 文件名称, 文件后缀, 下载名称, 文件内容);
END //

-- Without an ID, every stored file.
CREATE OR REPLACE PROCEDURE _文件存储_查询(ID INT)
BEGIN
    SELECT f.ID, f.文件代码, f.文件名称, f.文件后缀, f.下载名称, f.文件内容
    FROM 文件存储 f WHERE ID IS NULL OR f.ID = ID ORDER BY f.ID;
END //

CREATE OR REPLACE PROCEDURE _文件存储_查询_根据文件代码(文件代码 VARCHAR(100))
BEGIN
    SELECT f.ID, f.文件代码, f.文件名称, f.文件后缀, f.下载名称, f.文件内容
    FROM 文件存储 f WHERE f.文件代码 = 文件代码 ORDER BY f.ID;
END //

CREATE OR REPLACE PROCEDURE _文件存储_删除(ID INT)
BEGIN
    DELETE f FROM 文件存储 f WHERE f.ID = ID;
END //

CREATE OR REPLACE PROCEDURE _文件存储_修改(ID INT, 文件代码 VARCHAR(100), 下载名称 VARCHAR(200))
BEGIN
    UPDATE 文件存储 f SET f.文件代码 = 文件代码, f.下载名称 = 下载名称 WHERE f.ID = ID;
END //

CREATE OR REPLACE PROCEDURE _报表表头模板_查询(tableCode VARCHAR(100))
BEGIN
    SELECT t.lable, t.prop FROM 报表表头模板 t WHERE t.tableCode = tableCode ORDER BY t.ID;
END //

DELIMITER ;
