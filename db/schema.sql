-- The database of the methodic publication program (MariaDB). Table = entity class, Id = AUTO_INCREMENT key.
CREATE TABLE `Resource` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `Name` VARCHAR(255) NOT NULL, `Data` LONGBLOB);
CREATE TABLE `MethodicGroup` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `Name` VARCHAR(255));
CREATE TABLE `AnalisysTemplate` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `DeviceModelName` VARCHAR(255), `IdResource` BIGINT);
CREATE TABLE `MethodicCmptGroup` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `Name` VARCHAR(255), `IdAnalisysTemplate` BIGINT);
CREATE TABLE `FilterFunction` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `Name` VARCHAR(255), `Description` TEXT,
    `ClassPath` VARCHAR(255), `DeviceModelName` VARCHAR(255), `ExePath` VARCHAR(255), `IdResource` BIGINT);
CREATE TABLE `FilterFunctionParameter` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `IdFilterFunction` BIGINT NOT NULL,
    `Name` VARCHAR(255), `Designation` VARCHAR(255));
CREATE TABLE `SpecialMethodic` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `Name` VARCHAR(255), `DeployPassword` VARCHAR(255));
CREATE TABLE `Methodic` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `Name1` VARCHAR(255), `Name2` VARCHAR(255),
    `Status` INT NOT NULL DEFAULT 0, `LastStatusChangeDate` DATETIME, `IdMethodicGroup` BIGINT NOT NULL,
    `IdMethodicCmptGroup` BIGINT NOT NULL, `IdResource` BIGINT, `IdFilterFunction` BIGINT, `IdSpecial` BIGINT,
    FOREIGN KEY (`IdSpecial`) REFERENCES `SpecialMethodic` (`Id`) ON DELETE SET NULL);
CREATE TABLE `ResultCalculationFunction` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `IdMethodic` BIGINT NOT NULL, `IdResource` BIGINT);
CREATE TABLE `Biomaterial` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `Name1` VARCHAR(255), `Name2` VARCHAR(255),
    `Designation` VARCHAR(255), `SystemType` INT NOT NULL DEFAULT 0);
CREATE TABLE `MethodicBiomaterial` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `IdMethodic` BIGINT NOT NULL, `IdBiomaterial` BIGINT NOT NULL);
CREATE TABLE `ConfigurableParameter` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `IdMethodic` BIGINT NOT NULL,
    `Name1` VARCHAR(255), `Name2` VARCHAR(255), `IsSerieValue` INT NOT NULL DEFAULT 0);
CREATE TABLE `Reagent` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `IdMethodic` BIGINT NOT NULL, `Name1` VARCHAR(255), `Designation` VARCHAR(255));
CREATE TABLE `ReagentSerie` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `IdMethodic` BIGINT NOT NULL, `Serie` VARCHAR(255),
    `DateBefore` DATETIME NOT NULL, `DateRegistered` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, `IsTestSerie` INT NOT NULL DEFAULT 0);
CREATE TABLE `SerieValue` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `IdSerie` BIGINT NOT NULL, `IdConfParam` BIGINT NOT NULL, `Value` VARCHAR(255));
CREATE TABLE `User` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `Login` VARCHAR(255), `Password` VARCHAR(255), `UserSystem` INT NOT NULL);
CREATE TABLE `UserMethodicGroup` (`Id` BIGINT AUTO_INCREMENT PRIMARY KEY, `IdUser` BIGINT NOT NULL, `IdMethodicGroup` BIGINT NOT NULL);

-- Methodics with their group; IdSpecial is -1 where a methodic belongs to no special methodic.
CREATE VIEW `notspecialmethodicsbygroup` AS
    SELECT m.`Id`, m.`Name1`, m.`Name2`, g.`Name` AS `GroupName`, COALESCE(m.`IdSpecial`, -1) AS `IdSpecial`
    FROM `Methodic` m LEFT JOIN `MethodicGroup` g ON g.`Id` = m.`IdMethodicGroup`;

-- The first account of the publication program (UserSystem 1 = Publication): login admin, password admin.
INSERT INTO `User` (`Login`, `Password`, `UserSystem`) VALUES ('admin', 'admin', 1);
