-- 01_schema.sql: the database schema of the irrigation-management site (T-SQL, SQL Server).
-- Derived from the statements in web/*.cs; column names are spelled as the code spells them
-- (REfill_Point in Field_Master, Refill_Point in the recipe tables, Temprature, Effictiv_Area,
-- Initial_Groth_Phase ...). Written in the plain dialect that the SQL Server stand-in loads:
-- no schemas, no foreign keys, no SET/USE/IF; one statement per batch, batches end with GO.
-- Master tables (edited through MyDataPage, which reads CONVERT(int, time_stamp)) have an
-- identity key and a time_stamp rowversion column.
-- Columns that appear in several tables are kept out of tables that the code joins with an
-- unqualified reference to them (for example only Site_Master has Latitude/Longitude, only
-- the reading tables have Insertion_Date, only Group_Site has Group_Id among joined tables).
-- The trigger at the end copies every replaced or removed Device_Current_Data row (postdata.aspx
-- replaces a device's reading with an UPDATE) into Device_Historical_Data.

-- Users; user 1 (admin) is the administrator. User_Pwd holds ENCRYPTBYPASSPHRASE output.
CREATE TABLE User_Master (
    User_Id int IDENTITY(1,1) PRIMARY KEY,
    User_Name varchar(100) NOT NULL,
    User_Pwd varbinary(max) NULL,
    Email_Id varchar(100) NULL,
    Contact_No varchar(50) NULL,
    Created_Date datetime NULL,
    Client_Id int NULL,
    UserIsActive bit NULL,
    Last_Login_Date datetime NULL,
    Failed_Login_Attempt int NULL DEFAULT (0),
    time_stamp timestamp
)
GO

CREATE TABLE Client_Master (
    Client_Id int IDENTITY(1,1) PRIMARY KEY,
    Client_Name varchar(100) NOT NULL,
    Client_Address varchar(500) NULL,
    Contact_No varchar(50) NULL,
    Email_Id varchar(100) NULL,
    Country varchar(100) NULL,
    Time_Zone varchar(100) NULL,
    ClientIsActive bit NULL,
    time_stamp timestamp
)
GO

-- Longitude/Latitude are kept as the text typed in (postdata.aspx and clsSolarRadiation read
-- them as strings; the site page writes them quoted, possibly empty).
CREATE TABLE Site_Master (
    Site_Id int IDENTITY(1,1) PRIMARY KEY,
    Site_Name varchar(100) NOT NULL,
    Site_Address varchar(500) NULL,
    Area varchar(100) NULL,
    Location varchar(200) NULL,
    Longitude varchar(50) NULL,
    Latitude varchar(50) NULL,
    Description varchar(500) NULL,
    Client_Id int NULL,
    SiteIsActive bit NULL,
    time_stamp timestamp
)
GO

-- DeviceStatus: 1 active, NULL (or 0) faulty/silent.
CREATE TABLE Device_Master (
    Device_Id int IDENTITY(1,1) PRIMARY KEY,
    Device_Name varchar(100) NOT NULL,
    IMEI varchar(50) NOT NULL,
    Client_Id int NULL,
    Site_Id int NULL,
    DeviceStatus bit NULL,
    time_stamp timestamp
)
GO

-- One row per device (by IMEI): its latest reading. Site is a Site_Id.
CREATE TABLE Device_Current_Data (
    Current_Data_Id int IDENTITY(1,1) PRIMARY KEY,
    IMEI varchar(50) NOT NULL,
    Bus_1_Reading float NULL,
    Bus_2_Reading float NULL,
    Bus_3_Reading float NULL,
    Bus_4_Reading float NULL,
    Site int NULL,
    Insertion_Date datetime NULL
)
GO

-- Filled only by trg_Device_Current_Data_History.
CREATE TABLE Device_Historical_Data (
    Historical_Data_Id int IDENTITY(1,1) PRIMARY KEY,
    IMEI varchar(50) NOT NULL,
    Bus_1_Reading float NULL,
    Bus_2_Reading float NULL,
    Bus_3_Reading float NULL,
    Bus_4_Reading float NULL,
    Site int NULL,
    Insertion_Date datetime NULL
)
GO

-- Field_Status: 1 active, 0 or NULL inactive.
CREATE TABLE Field_Master (
    Field_Id int IDENTITY(1,1) PRIMARY KEY,
    Field_Name varchar(100) NOT NULL,
    Planting_Date datetime NULL,
    REfill_Point float NULL,
    Client_Id int NULL,
    Site_Id int NULL,
    Crop_Id int NULL,
    Soil_Type_Id int NULL,
    Irrigation_Type_Id int NULL,
    Irrigation_Flow float NULL,
    Field_Status bit NULL,
    time_stamp timestamp
)
GO

-- Growth phases and lifecycle in days; postdata.aspx computes with these as doubles.
CREATE TABLE Crop_Master (
    Crop_Id int IDENTITY(1,1) PRIMARY KEY,
    Crop_Name varchar(100) NOT NULL,
    Initial_Groth_Phase float NULL,
    Middle_Groth_Phase float NULL,
    Mature_Groth_Phase float NULL,
    Maximum_Lifecycle float NULL,
    Initial_Root_Depth float NULL,
    Middle_Root_Depth float NULL,
    Mature_Root_Depth float NULL,
    Initial_Crop_Coefficient float NULL,
    Middle_Crop_Coefficient float NULL,
    Mature_Crop_Coefficient float NULL,
    Depletion_Factor float NULL,
    Effictiv_Area float NULL,
    time_stamp timestamp
)
GO

-- Coefficient_A/B/C are read (not used) by postdata.aspx and written by no page.
CREATE TABLE Soil_Type_Master (
    Soil_Type_Id int IDENTITY(1,1) PRIMARY KEY,
    Soil_Type varchar(100) NOT NULL,
    Total_Available_Water float NULL,
    Readily_Available_Water float NULL,
    Coefficient_A float NULL,
    Coefficient_B float NULL,
    Coefficient_C float NULL,
    time_stamp timestamp
)
GO

CREATE TABLE Irrigation_Type_Master (
    Irrigation_Type_Id int IDENTITY(1,1) PRIMARY KEY,
    Irrigation_Type varchar(100) NOT NULL,
    Output_Holes int NULL,
    time_stamp timestamp
)
GO

CREATE TABLE Group_Master (
    Group_Id int IDENTITY(1,1) PRIMARY KEY,
    Group_Name varchar(100) NOT NULL,
    Client_Id int NULL,
    GroupIsActive bit NULL,
    time_stamp timestamp
)
GO

-- Sites of a group (group.aspx deletes and re-inserts a group's rows).
CREATE TABLE Group_Site (
    Group_Id int NOT NULL,
    Site_Id int NOT NULL
)
GO

-- Groups of a user (UserMaster.aspx deletes and re-inserts a user's rows).
CREATE TABLE User_Group (
    User_Id int NOT NULL,
    Group_Id int NOT NULL
)
GO

-- Column order matters: UserMaster.aspx inserts with no column list
-- (INSERT INTO Rights_Master SELECT Form_Id, User_Id, 'Open', 'Insert', 'Update', 'Delete').
CREATE TABLE Rights_Master (
    Form_Id int NOT NULL,
    User_Id int NOT NULL,
    Form_Open bit NULL,
    Form_Insert bit NULL,
    Form_Update bit NULL,
    Form_Delete bit NULL
)
GO

-- One row per page. Form_Url is the markup file name (Path.GetFileName of the request path).
-- LeftMenu=0: top menu of every master page; LeftMenu=1: the dashboard's left menu.
CREATE TABLE Menu_Master (
    Form_Id int IDENTITY(1,1) PRIMARY KEY,
    Menu_Type varchar(50) NOT NULL,
    Menu_Name varchar(100) NOT NULL,
    Form_Url varchar(200) NOT NULL,
    Show_In_Menu bit NULL DEFAULT (1),
    LeftMenu bit NULL DEFAULT (0),
    Order_No int NULL DEFAULT (0),
    Form_Desc varchar(200) NULL
)
GO

-- One row; companysetup.aspx only updates it. Password is the mail account's password.
CREATE TABLE Company_Setup (
    Company_Id int IDENTITY(1,1) PRIMARY KEY,
    Company_Name varchar(200) NULL,
    Company_Address varchar(500) NULL,
    Contact_No varchar(50) NULL,
    Email_Id varchar(100) NULL,
    User_Name varchar(100) NULL,
    Password varchar(100) NULL,
    POP3_Server varchar(100) NULL,
    POP3_Port int NULL,
    POP3_isSSL bit NULL,
    SMTP_Server varchar(100) NULL,
    SMTP_Port int NULL,
    SMTP_isSSL bit NULL,
    Security_Protocol varchar(50) NULL,
    SMS_API varchar(500) NULL,
    time_stamp timestamp
)
GO

-- The recipe of a site (Site is a Site_Id); Status is 'Recent', 'Caution' or 'Critical'.
CREATE TABLE Current_Recipes (
    Recipe_Id int IDENTITY(1,1) PRIMARY KEY,
    Insertion_Date datetime NULL,
    Moisture_Content decimal(18,2) NULL,
    Refill_Point decimal(18,2) NULL,
    Temprature decimal(18,2) NULL,
    RainFall decimal(18,2) NULL,
    Evapotranspiration decimal(18,2) NULL,
    Irrigation_Amount decimal(18,2) NULL,
    Irrigation_Time decimal(18,2) NULL,
    Status varchar(20) NULL,
    Site int NULL,
    Last_Update datetime NULL,
    dIMEI varchar(50) NULL,
    rTmax decimal(18,2) NULL,
    rTmin decimal(18,2) NULL,
    rSolarRadiation decimal(18,2) NULL
)
GO

CREATE TABLE Historical_Recipes (
    Historical_Recipe_Id int IDENTITY(1,1) PRIMARY KEY,
    Insertion_Date datetime NULL,
    Moisture_Content decimal(18,2) NULL,
    Refill_Point decimal(18,2) NULL,
    Temprature decimal(18,2) NULL,
    RainFall decimal(18,2) NULL,
    Evapotranspiration decimal(18,2) NULL,
    Irrigation_Amount decimal(18,2) NULL,
    Irrigation_Time decimal(18,2) NULL,
    Status varchar(20) NULL,
    Site int NULL,
    Last_Update datetime NULL,
    dIMEI varchar(50) NULL,
    rTmax decimal(18,2) NULL,
    rTmin decimal(18,2) NULL,
    rSolarRadiation decimal(18,2) NULL
)
GO

-- Weather and evapotranspiration figures that postdata.aspx computed for a reading.
CREATE TABLE API_Data (
    API_Data_Id int IDENTITY(1,1) PRIMARY KEY,
    IMEI varchar(50) NULL,
    Temp float NULL,
    Rh float NULL,
    Pressure float NULL,
    RainFall float NULL,
    Tmax float NULL,
    Tmin float NULL,
    SolarRadiation float NULL,
    TurcEto float NULL,
    TaylorEto float NULL,
    BOMEto float NULL,
    Date datetime NULL
)
GO

-- postdata.aspx logs each call's outcome (messages are cut to 498 characters).
CREATE TABLE API_LOG (
    Log_Id int IDENTITY(1,1) PRIMARY KEY,
    IMEI varchar(50) NULL,
    Log_Date datetime NULL,
    Log_Desc varchar(500) NULL
)
GO

-- The user log: MyDataPage.AddUserLog writes User_Id, Log_Text, Log_Date.
CREATE TABLE User_Log (
    Log_Id int IDENTITY(1,1) PRIMARY KEY,
    User_Id int NULL,
    Log_Text varchar(500) NULL,
    Log_Date datetime NULL
)
GO

CREATE TRIGGER trg_Device_Current_Data_History ON Device_Current_Data AFTER UPDATE, DELETE AS BEGIN INSERT INTO Device_Historical_Data (IMEI, Bus_1_Reading, Bus_2_Reading, Bus_3_Reading, Bus_4_Reading, Site, Insertion_Date) SELECT IMEI, Bus_1_Reading, Bus_2_Reading, Bus_3_Reading, Bus_4_Reading, Site, Insertion_Date FROM deleted END
GO
