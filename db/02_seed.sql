-- 02_seed.sql: the starting data of the irrigation-management site (T-SQL, SQL Server).
-- Run after 01_schema.sql on a new database. Minimal on purpose: no clients, sites or devices.
--   * User 1 "admin" / password "admin" (the code treats User_Id 1 as the administrator, who
--     needs no Rights_Master rows). The password is encrypted with the pass phrase that
--     login.aspx.cs and changepassword.aspx.cs decrypt with. Client_Id 0 = no client.
--   * The one Company_Setup row (companysetup.aspx only updates it): mail settings for the
--     local test servers (SMTP 127.0.0.1:2525, POP3 127.0.0.1:1110, no SSL).
--   * One Menu_Master row per page; Form_Id is the identity, 1..17 in the order below.
--     LeftMenu=0 rows make the top menu of all three master pages, grouped by Menu_Type
--     (Dashboard, then Master, then Settings); LeftMenu=1 rows make the dashboard's left menu
--     and its page drop-down (the map and status pages).

INSERT INTO User_Master (User_Name, User_Pwd, Email_Id, Contact_No, Created_Date, Client_Id, UserIsActive, Failed_Login_Attempt) VALUES ('admin', ENCRYPTBYPASSPHRASE('PASSPHRASE_PLACEHOLDER','admin'), 'admin@localhost', '', DATEADD(HOUR,10,GETUTCDATE()), 0, 1, 0)
GO

INSERT INTO Company_Setup (Company_Name, Company_Address, Contact_No, Email_Id, User_Name, Password, POP3_Server, POP3_Port, POP3_isSSL, SMTP_Server, SMTP_Port, SMTP_isSSL, Security_Protocol, SMS_API) VALUES ('Irrigation Management', '1 Main Street', '0000000000', 'admin@localhost', 'admin@localhost', 'secret', '127.0.0.1', 1110, 0, '127.0.0.1', 2525, 0, 'None', '')
GO

INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Dashboard', 'Dashboard', 'home.aspx', 1, 0, 1, 'Dashboard')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Dashboard', 'Map View', 'ViewMap.aspx', 1, 1, 1, 'Map View')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Dashboard', 'Map Filter', 'Filtring.aspx', 1, 1, 2, 'Map Filter')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Dashboard', 'Device Status', 'DeviceStatus.aspx', 1, 1, 3, 'Device Status')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Dashboard', 'Field Status', 'fieldstatus.aspx', 1, 1, 4, 'Field Status')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Dashboard', 'Recipe Status', 'RecipeStatus.aspx', 1, 1, 5, 'Recipe Status')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Dashboard', 'Historical Data', 'HistoricalData.aspx', 1, 1, 6, 'Historical Data')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Master', 'Client Master', 'clientmaster.aspx', 1, 0, 1, 'Client Master')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Master', 'Site Master', 'Site.aspx', 1, 0, 2, 'Site Master')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Master', 'Field Master', 'o1-FenneVex.aspx', 1, 0, 3, 'Field Master')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Master', 'Crop Master', 'CropMaster.aspx', 1, 0, 4, 'Crop Master')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Master', 'Soil Type Master', 'SoileTypeMaster.aspx', 1, 0, 5, 'Soil Type Master')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Master', 'Irrigation Type Master', 'IrrigationTypeMaster.aspx', 1, 0, 6, 'Irrigation Type Master')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Master', 'Group Master', 'group.aspx', 1, 0, 7, 'Group Master')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Master', 'User Master', 'UserMaster.aspx', 1, 0, 8, 'User Master')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Settings', 'Company Setup', 'companysetup.aspx', 1, 0, 1, 'Company Setup')
GO
INSERT INTO Menu_Master (Menu_Type, Menu_Name, Form_Url, Show_In_Menu, LeftMenu, Order_No, Form_Desc) VALUES ('Settings', 'Change Password', 'changepassword.aspx', 1, 0, 2, 'Change Password')
GO
