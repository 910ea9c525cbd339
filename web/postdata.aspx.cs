/*
 * Receives a sensor report over the query string, keyed by device IMEI with four bus readings,
 * stores it, and turns the first bus value into an irrigation recipe for the device's site.
 * Page_Load validates parameters, saves the raw readings and updates device status. Then,
 * depending on the moisture value, the local hour and the site's refill point, it creates or
 * updates a row in Current_Recipes or moves that row into Historical_Recipes. GetDetails supplies
 * the numbers for those rows: it gathers weather and radiation values, computes reference
 * evapotranspiration two ways, and derives irrigation amount and run time into instance fields
 * that Page_Load then writes. APILog records most outcomes in API_LOG and echoes them to the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.UI;
using Newtonsoft.Json;


public partial class PostData : MyDataPage
{
    #region variables
    DataTable dtWeatherReport = new DataTable();
    /// <summary>
    /// These fields hold state for one request. GetDetails and its helpers fill them, and Page_Load
    /// reads them afterwards to build the recipe SQL. GetDetails must therefore run before any
    /// statement that uses T, Rs, FinalETo, IrrigationAmount or IrrigationTime.
    /// </summary>
    private double Rs;
    private double P;
    private double Ts;
    private double T;
    private double Tmin;
    private double Tmax;
    private double FinalETo;
    private double RH;
    private double IrrigationAmount;
    private double TotalIrrigationOutPut;
    private double MoistureContent;
    private double RainFall;
    /// <summary>
    /// Holds the Turc result, the Taylor result and a fixed zero slot. FinalETo is the largest of
    /// the three, so it is never below zero.
    /// </summary>
    private double[] EToValues = new double[3];
    private double IrrigationTime;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {

        // Work is done only when the request is not a postback.
        if (!IsPostBack)
        {

            try
            {
                #region Querystring Parametres Count Check
                // Parameters are checked in order, and only the first missing or empty one is
                // reported. These messages go straight to the response without an API_LOG row.
                if (Request.QueryString["IMEI"] == null || Request.QueryString["IMEI"] == "")
                {
                    Response.Write("IMEI Required !!");
                }
                else if (Request.QueryString["Bus1"] == null || Request.QueryString["Bus1"] == "")
                {
                    Response.Write("Bus1 Required !!");
                }
                else if (Request.QueryString["Bus2"] == null || Request.QueryString["Bus2"] == "")
                {
                    Response.Write("Bus2 Required !!");
                }
                else if (Request.QueryString["Bus3"] == null || Request.QueryString["Bus3"] == "")
                {
                    Response.Write("Bus3 Required !!");
                }
                else if (Request.QueryString["Bus4"] == null || Request.QueryString["Bus4"] == "")
                {
                    Response.Write("Bus4 Required !!");
                }
                #endregion
                else
                {


                    #region checking IMEI exist Or not
                    // Single quotes are doubled before the IMEI is embedded in SQL text. A scalar
                    // result of zero or less means no Device_Master row matched, and processing
                    // stops.
                    int IMEIC = FunctionClassObj.ExecuteScalar("SELECT 1 FROM Device_Master WHERE IMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "'");
                    if (IMEIC <= 0)
                    {
                        APILog("IMEI dose not exist!!");
                        return;
                    }
                    #endregion

                    // Marks the device active as soon as it is known; the moisture check further
                    // down may set it back to NULL.
                    FunctionClassObj.ExecuteCommand("UPDATE Device_Master SET DeviceStatus=1 WHERE IMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "'");

                    // Fetches the site, crop, irrigation and soil settings for the device, with
                    // day counts taken at UTC plus ten hours. Current_Age is days since planting,
                    // and it is compared with the phase thresholds to choose the crop coefficient
                    // and root depth: with Initial_Groth_Phase 30, Middle_Groth_Phase 70 and an
                    // age of 45, the middle coefficient and Middle_Root_Depth are chosen. Inner
                    // joins mean a device lacking any linked field, crop, irrigation type or soil
                    // row returns nothing, and only row 0 is used later.
                    dtTemp = FunctionClassObj.GetData("SELECT Device_Master.Site_Id,Longitude,Latitude,Crop_Master.Crop_Id,REfill_Point, Output_Holes,Effictiv_Area,Irrigation_Flow,Planting_Date, Initial_Groth_Phase,Middle_Groth_Phase,Mature_Groth_Phase, Initial_Root_Depth,Middle_Root_Depth,Mature_Root_Depth, Coefficient_A,Coefficient_B,Coefficient_C,Depletion_Factor,DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE())) Current_Age, CASE WHEN DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))<=Initial_Groth_Phase THEN Initial_Crop_Coefficient WHEN DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))>Initial_Groth_Phase AND DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))<=Middle_Groth_Phase THEN Middle_Crop_Coefficient WHEN DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))>Middle_Groth_Phase THEN Mature_Crop_Coefficient END Crop_Coefficient, CASE  WHEN DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))<=Initial_Groth_Phase THEN Initial_Root_Depth WHEN DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))>Initial_Groth_Phase AND DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))<=Middle_Groth_Phase THEN Middle_Root_Depth WHEN DATEDIFF(DD,Planting_Date,DATEADD(HOUR,10,GETUTCDATE()))>Middle_Groth_Phase THEN Mature_Root_Depth END Root_Depth, Soil_Type,Soil_Type_Master.Readily_Available_Water,Soil_Type_Master.Total_Available_Water FROM Device_Master  JOIN Site_Master ON Device_Master.Site_Id=Site_Master.Site_Id  JOIN Field_Master ON Field_Master.Site_Id=Device_Master.Site_Id JOIN Crop_Master ON Crop_Master.Crop_Id=Field_Master.Crop_Id JOIN Irrigation_Type_Master ON Irrigation_Type_Master.Irrigation_Type_Id=Field_Master.Irrigation_Type_Id JOIN Soil_Type_Master ON Soil_Type_Master.Soil_Type_Id=Field_Master.Soil_Type_Id  WHERE IMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "'");
                    if (dtTemp.Rows.Count > 0)
                    {

                        #region Insert Current Data


                        // Device_Current_Data keeps one row per IMEI. It is inserted on the first
                        // report and overwritten afterwards, with readings stored as text before
                        // any are parsed.
                        int count = FunctionClassObj.ExecuteScalar("SELECT 1 FROM Device_Current_Data  WHERE IMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "'");
                        if (count <= 0)
                        {
                            FunctionClassObj.ExecuteCommand("INSERT Device_Current_Data (IMEI,Bus_1_Reading,Bus_2_Reading,Bus_3_Reading,Bus_4_Reading,Site,Insertion_Date) "
                                                             + "VALUES ('" + Request.QueryString["IMEI"].Replace("'", "''") + "','" + Request.QueryString["Bus1"].Replace("'", "''") + "','" + Request.QueryString["Bus2"].Replace("'", "''") + "','" + Request.QueryString["Bus3"].Replace("'", "''") + "','" + Request.QueryString["Bus4"].Replace("'", "''")
                                                             + "'," + dtTemp.Rows[0]["Site_Id"].ToString() + ",DATEADD(HOUR,10,GETUTCDATE()))");

                        }
                        else
                        {
                            FunctionClassObj.ExecuteCommand("UPDATE Device_Current_Data SET IMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "',"
                                                + "Bus_1_Reading='" + Request.QueryString["Bus1"].Replace("'", "''") + "',"
                                                + "Bus_2_Reading='" + Request.QueryString["Bus2"].Replace("'", "''") + "',"
                                                 + "Bus_3_Reading='" + Request.QueryString["Bus3"].Replace("'", "''") + "',"
                                                + "Bus_4_Reading='" + Request.QueryString["Bus4"].Replace("'", "''") + "',"
                                                 + "Site=" + dtTemp.Rows[0]["Site_Id"].ToString() + ","
                                                + "Insertion_Date=DATEADD(HOUR,10,GETUTCDATE()) "
                                                 + "WHERE IMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "'");
                        }
                        #endregion

                        #region Update DeviceStatus active/inactive according to Moisture Content

                        // Only Bus1 is used as moisture. A non-numeric value throws here, after
                        // the raw readings are already saved, and the catch block logs the
                        // message.
                        MoistureContent = Convert.ToDouble(Request.QueryString["Bus1"].Replace("'", "''"));
                        // Negative moisture clears DeviceStatus to NULL; zero or positive keeps it
                        // at 1.
                        if (MoistureContent < 0)
                        {
                            FunctionClassObj.ExecuteCommand("Update Device_Master Set DeviceStatus=NULL WHERE IMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "'");
                        }
                        else
                        {
                            FunctionClassObj.ExecuteCommand("Update Device_Master Set DeviceStatus=1 WHERE IMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "'");
                            
                        }
                        #endregion

                        #region checking SiteIsActive
                        // Needs an active site joined to at least one active field. Otherwise
                        // nothing further is generated and the final success log is skipped.
                        int SiteIsActive = FunctionClassObj.ExecuteScalar("SELECT 1 FROM Site_Master JOIN Field_Master ON Site_Master.Site_Id=Field_Master.Site_Id WHERE SiteIsActive=1 AND Field_Master.Field_Status=1 AND Site_Master.Site_id=" + FunctionClassObj.StringToInt(dtTemp.Rows[0]["Site_ID"].ToString()));
                        if (SiteIsActive <= 0)
                        {
                            APILog("Either Field OR Site is inactive");
                            return;
                        }
                        #endregion

                        // A reading of exactly zero leaves the device marked active above but
                        // produces no recipe.
                        if (MoistureContent > 0)
                        {
                            #region InsertrIntoCurrentTable
                            // The local hour is UTC plus ten. The test admits hours 7 through 20,
                            // so 06:59 falls outside and 20:59 falls inside.
                            if (DateTime.UtcNow.AddHours(10).Hour > 6 && DateTime.UtcNow.AddHours(10).Hour < 21)
                            {
                                // Moisture below the refill point calls for irrigation: weather is
                                // gathered, and the site's single Current_Recipes row is created
                                // or refreshed. At or above the refill point, the open recipe is
                                // closed instead.
                                if (Convert.ToDouble(dtTemp.Rows[0]["REfill_Point"]) > MoistureContent)
                                {
                                    GetDetails(dtTemp);
                                    // Current_Recipes is looked up by Site. Its Insertion_Date
                                    // records when the current need began.
                                    if (FunctionClassObj.ExecuteScalar("SELECT 1 FROM Current_Recipes WHERE Site=" + dtTemp.Rows[0]["Site_Id"].ToString()) <= 0)
                                    {
                                        FunctionClassObj.ExecuteCommand("INSERT INTO Current_Recipes(Insertion_Date,Moisture_Content,Refill_Point,Temprature,RainFall,Evapotranspiration,Irrigation_Amount,Irrigation_Time,Status,Site,Last_Update,dIMEI,rTmax,rTmin,rSolarRadiation)"
                                                    + "VALUES(DATEADD(HOUR,10,GETUTCDATE())," + MoistureContent + "," + Convert.ToDouble(dtTemp.Rows[0]["REfill_Point"]) + "," + T + "," + RainFall + "," + FinalETo + "," + IrrigationAmount + "," + IrrigationTime + ",'Recent','" + dtTemp.Rows[0]["Site_Id"].ToString() + "',DATEADD(HOUR,10,GETUTCDATE()),'" + Request.QueryString["IMEI"].Replace("'", "''") + "'," + Tmax + "," + Tmin + "," + Rs + ")");
                                        APILog("Sucess");
                                    }

                                    else
                                    {
                                        // Status depends on the minutes since Insertion_Date,
                                        // which the update below leaves unchanged. Under 10
                                        // minutes stays Recent, 10 to 20 becomes Caution, and over
                                        // 20 becomes Critical. For example, a recipe first
                                        // inserted 15 minutes ago is marked Caution.
                                        string Status = FunctionClassObj.ExecuteScalarString("SELECT CASE  WHEN DATEDIFF(MI,Insertion_Date,DATEADD(HOUR,10,GETUTCDATE()))<=20 AND DATEDIFF(MI,Insertion_Date,DATEADD(HOUR,10,GETUTCDATE()))>=10 THEN 'Caution' WHEN DATEDIFF(MI,Insertion_Date,DATEADD(HOUR,10,GETUTCDATE()))>20  THEN 'Critical' ELSE 'Recent' END  FROM Current_Recipes WHERE Site =" + dtTemp.Rows[0]["Site_Id"].ToString());
                                        string StatusQuery = "Status='" + Status + "',";

                                        FunctionClassObj.ExecuteCommand("UPDATE Current_Recipes SET " + StatusQuery + " Moisture_Content=" + MoistureContent + ",Last_Update=DATEADD(HOUR,10,GETUTCDATE()),Temprature=" + T + ",RainFall=" + RainFall + ",Evapotranspiration=" + FinalETo + ",Irrigation_Amount=" + IrrigationAmount + ",Irrigation_Time=" + IrrigationTime + ",dIMEI='" + Request.QueryString["IMEI"].Replace("'", "''") + "',rTmax=" + Tmax + ",rTmin=" + Tmin + ",rSolarRadiation=" + Rs + " WHERE Site=" + dtTemp.Rows[0]["Site_Id"].ToString());
                                        APILog("Sucess");
                                    }

                                }
                                else
                                {
                                    // Moisture has recovered. The latest reading is written onto
                                    // the open recipe, the row is copied to Historical_Recipes and
                                    // then removed, so the next dry reading starts a recipe with a
                                    // fresh Insertion_Date. If no row exists, these statements
                                    // affect nothing.
                                    FunctionClassObj.ExecuteCommand("UPDATE Current_Recipes SET Moisture_Content=" + MoistureContent + ",Last_Update=DATEADD(HOUR,10,GETUTCDATE()) WHERE Site=" + dtTemp.Rows[0]["Site_Id"].ToString());

                                    #region InsertHistoryOnly
                                    FunctionClassObj.ExecuteCommand("INSERT INTO Historical_Recipes([Insertion_Date],[Moisture_Content],[Refill_Point],[Temprature],[RainFall],[Evapotranspiration],[Irrigation_Amount],[Irrigation_Time],[Status],[Site],last_update,dIMEI,rTmax,rTmin,rSolarRadiation) " +
                                                                    " SELECT [Insertion_Date],[Moisture_Content],[Refill_Point],[Temprature],[RainFall],[Evapotranspiration],[Irrigation_Amount],[Irrigation_Time],[Status],[Site],last_update,dIMEI,rTmax,rTmin,rSolarRadiation FROM Current_Recipes WHERE Site=" + dtTemp.Rows[0]["Site_Id"].ToString());
                                    FunctionClassObj.ExecuteCommand("DELETE FROM Current_Recipes WHERE Site=" + dtTemp.Rows[0]["Site_Id"].ToString());
                                    #endregion
                                }
                            }

                            else
                            {
                                // Outside the allowed hours no recipe stays open, whatever the
                                // refill point. Any existing row is archived and deleted, and the
                                // freshly computed values go straight into history with status
                                // Recent.
                                GetDetails(dtTemp);
                                FunctionClassObj.ExecuteCommand("UPDATE Current_Recipes SET Moisture_Content=" + MoistureContent + ",Last_Update=DATEADD(HOUR,10,GETUTCDATE()) WHERE Site=" + dtTemp.Rows[0]["Site_Id"].ToString());
                                #region InsertHistoryOnly
                                FunctionClassObj.ExecuteCommand("INSERT INTO Historical_Recipes([Insertion_Date],[Moisture_Content],[Refill_Point],[Temprature],[RainFall],[Evapotranspiration],[Irrigation_Amount],[Irrigation_Time],[Status],[Site],last_update,dIMEI,rTmax,rTmin,rSolarRadiation) " +
                                                                " SELECT [Insertion_Date],[Moisture_Content],[Refill_Point],[Temprature],[RainFall],[Evapotranspiration],[Irrigation_Amount],[Irrigation_Time],[Status],[Site],last_update,dIMEI,rTmax,rTmin,rSolarRadiation FROM Current_Recipes WHERE Site=" + dtTemp.Rows[0]["Site_Id"].ToString());
                                FunctionClassObj.ExecuteCommand("DELETE FROM Current_Recipes WHERE Site=" + dtTemp.Rows[0]["Site_Id"].ToString());
                                FunctionClassObj.ExecuteCommand("INSERT INTO Historical_Recipes(Insertion_Date,Moisture_Content,Refill_Point,Temprature,RainFall,Evapotranspiration,Irrigation_Amount,Irrigation_Time,Status,Site,Last_Update,dIMEI,rTmax,rTmin,rSolarRadiation)"
                                        + "VALUES(DATEADD(HOUR,10,GETUTCDATE())," + MoistureContent + "," + Convert.ToDouble(dtTemp.Rows[0]["REfill_Point"]) + "," + T + "," + RainFall + "," + FinalETo + "," + IrrigationAmount + "," + IrrigationTime + ",'Recent','" + dtTemp.Rows[0]["Site_Id"].ToString() + "',DATEADD(HOUR,10,GETUTCDATE()),'" + Request.QueryString["IMEI"].Replace("'", "''") + "'," + Tmax + "," + Tmin + "," + Rs + ")");
                                #endregion
                                APILog("Sucess");
                            }
                            #endregion
                        }
                        else
                        {
                            APILog("Moisture Content is less than or equal to zero so Recipe not generated !!");
                        }
                        // Runs after either branch of the moisture test, so successful paths log
                        // their own message before this one.
                        APILog("sucess");
                    }
                    else
                    {
                        APILog("There is no site map against this IMEI !!");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, the database or the weather request ends processing
                // and its message is logged. Statements already executed stay in effect.
                APILog(ex.Message);
            }
        }
    }

    #region FunctionEto

    /// <summary>
    /// Computes a*((b*Rs+50)*T)/(15+T) from solar radiation and mean temperature. With Rs 20 and T
    /// 25 it gives 0.013*(527.8*25)/40 ≈ 4.29.
    /// </summary>
    public static double TurcMethod(double Rs, double TempAvg)
    {
        double a = 0.013;
        double b = 23.89;
        return a * ((b * Rs + 50) * (TempAvg)) / (15 + (TempAvg));
    }

    /// <summary>
    /// Solar radiation comes from clsSolarRadiation for the given coordinates, with a third
    /// argument of 0.
    /// </summary>
    public static double BOM(String Latitude, String Longitude)
    {
        return clsSolarRadiation.GetSolarRadiation(Latitude, Longitude, 0);
    }

    /// <summary>
    /// Computes Y = 2.501 - 0.00236*Ts, M = 0.0016286*P/Y and a = 4098*Es/(237.3+T)^2, then returns
    /// 1.26*a*Rn/((a+M)*Y). With Ts 24, P 101.3, Es 3.0, T 25 and Rn 13, this gives a ≈ 0.1787, M ≈
    /// 0.0675 and a result of about 4.86. A negative Rn makes the result negative.
    /// </summary>
    public static double TaylorMethod(double P, double Ts, double Es, double T, double Rn)
    {
        double M, Y;
        Y = (2.501 - (0.00236 * Ts));
        M = 0.0016286 * (P / Y);
        double a = (4098 * Es) / Math.Pow(237.3 + (T), 2);
        return 1.26 * ((a * Rn) / ((a + M) * Y));
    }

    /// <summary>
    /// A linear estimate of net radiation from the daily extremes, relative humidity and solar
    /// radiation. With Tmax 30, Tmin 15, RH 50 and Rs 20: -2.7 + 3.045 - 5.05 + 13.74 + 3.97 =
    /// 13.005. High humidity can push the result below zero.
    /// </summary>
    public static double CalcRn(double Tmax, double Tmin, double RH, double Rs)
    {
        return (-0.09 * Tmax) + (0.203 * Tmin) - (0.101 * RH) + ((0.687 * Rs) + 3.97);
    }

    /// <summary>
    /// Averages 0.6108*exp(17.27*t/(t+237.3)) taken at Tmin and at Tmax. At 0 degrees each term is
    /// 0.6108, so the mean is 0.6108.
    /// </summary>
    public static double CalcEs(double Tmin, double Tmax)
    {
        double EsT, Ff;
        EsT = (0.6108 * (Math.Exp((17.27 * Tmin) / ((Tmin) + 237.3))));
        Ff = (0.6108 * (Math.Exp((17.27 * Tmax) / ((Tmax) + 237.3))));
        return ((EsT + Ff) / 2);
    }
    #endregion

    /// <summary>
    /// Expects the table from Page_Load's site query, with row 0 holding the coordinates and the
    /// crop, soil and irrigation settings. Order matters: the forecast call sets T, RH, P and
    /// RainFall, TmaxTmin and BOM set Tmax, Tmin and Rs, and only then are Ts and both estimates
    /// computed. A failed lookup throws before the api_data row or the irrigation fields are
    /// written.
    /// </summary>
    public void GetDetails(DataTable dT)
    {

        GetDataFromAerisApi(dT.Rows[0]["Latitude"].ToString(), dT.Rows[0]["Longitude"].ToString());
        TmaxTmin(dT.Rows[0]["Latitude"].ToString(), dT.Rows[0]["Longitude"].ToString());
        Rs = BOM(dT.Rows[0]["Latitude"].ToString(), dT.Rows[0]["Longitude"].ToString());
        // Ts is one degree below the forecast temperature T.
        Ts = T - 1;

        // The Turc estimate uses the mean of Tmax and Tmin, while Taylor uses the forecast T.
        EToValues[0] = TurcMethod(Rs, ((Tmax + Tmin) / 2));
        EToValues[1] = TaylorMethod(P, Ts, CalcEs(Tmin, Tmax), T, CalcRn(Tmax, Tmin, RH, Rs));
        EToValues[2] = 0;
        // Turc 4.29 and Taylor 3.1 give 4.29. If both are negative, the zero slot wins and
        // FinalETo is 0.
        FinalETo = EToValues.Max();
        //insert into Eto
        FunctionClassObj.ExecuteCommand("insert into api_data( IMEI,[Temp],[Rh],[Pressure],[RainFall],[Tmax],[Tmin],[SolarRadiation],[TurcEto],[TaylorEto],BOMEto,[Date]) VALUES('" + Request.QueryString["IMEI"].Replace("'", "''") + "'," + T + "," + RH + "," + P + "," + RainFall + "," + Tmax + "," + Tmin + "," + Rs + "," + EToValues[0] + "," + EToValues[1] + "," + EToValues[2] + ",DATEADD(HOUR,10,GETUTCDATE()))");

        
        // The amount is (ETo × crop coefficient + total available water × depletion factor × root
        // depth) × effective area. For example, FinalETo 4, coefficient 1.2, water 100, factor
        // 0.5, depth 0.3 and area 10 give (4.8 + 15) × 10 = 198.
        IrrigationAmount = ((FinalETo * Convert.ToDouble(dT.Rows[0]["Crop_Coefficient"])) + (Convert.ToDouble(dT.Rows[0]["Total_Available_Water"]) * Convert.ToDouble(dT.Rows[0]["Depletion_Factor"]) * Convert.ToDouble(dT.Rows[0]["Root_Depth"]))) * Convert.ToDouble(dT.Rows[0]["Effictiv_Area"]);
        // Total flow is the number of outlets times the flow per outlet.
        TotalIrrigationOutPut = Convert.ToDouble(dT.Rows[0]["Output_Holes"]) * Convert.ToDouble(dT.Rows[0]["Irrigation_Flow"]);

        // Divides the amount by total flow and scales by 60. An amount of 198 with 10 outlets of
        // 3.3 each (33 in total) gives 6 × 60 = 360.
        IrrigationTime = (IrrigationAmount / (TotalIrrigationOutPut)) * 60;


    }

    /// <summary>
    /// Reads IMEI from the query string, so it is only called once IMEI is present. Messages longer
    /// than 500 characters are cut to their first 498, e.g. 600 becomes 498. Each message is also
    /// written to the response, so one request can emit several messages.
    /// </summary>
    public void APILog(string msg)
    {
        if (msg.Length > 500)
        {
            msg = msg.Substring(0, 498);
        }

        FunctionClassObj.ExecuteCommand("INSERT INTO API_LOG (IMEI,Log_Date,Log_Desc) VALUES('" + Request.QueryString["IMEI"].Replace("'", "''") + "',DATEADD(HOUR,10,GETUTCDATE()),'" + msg.Replace("'", "''") + "')");
        Response.Write(msg);
    }

    /// <summary>
    /// Requests the single closest forecast for the coordinates and reads the whole body
    /// synchronously. GetResponse throws for an error status, and that exception reaches
    /// Page_Load's catch.
    /// </summary>
    public void GetDataFromAerisApi(string latitude, string longitude)
    {
        string responseFromServer = string.Empty;
        StreamReader streamReader = null;
        string uri = "http://api.aerisapi.com/forecasts/closest?p=" + latitude + "," + longitude + "&limit=1&client_id=YOUR_CLIENT_ID&client_secret=YOUR_CLIENT_SECRET";
        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        {
            streamReader = new StreamReader(response.GetResponseStream());
            responseFromServer = streamReader.ReadToEnd();
            streamReader.Close();
        }

        // Only success and the first period of the first response are read. JSON properties
        // without a matching class member are ignored under Json.NET's default settings.
        RootObject json = JsonConvert.DeserializeObject<RootObject>(responseFromServer);

        // On success, index 0 of response and of periods is read directly, so at least one of each
        // is assumed.
        if (json.success == true)
        {
             T = json.response[0].periods[0].maxTempC; 
             RH = json.response[0].periods[0].humidity; 
             // Dividing pressureMB by 10 turns millibars into kilopascals: 1013 becomes 101.3.
             P = json.response[0].periods[0].pressureMB / 10; 
             // RainFall takes the period's pop value as reported.
             RainFall = json.response[0].periods[0].pop; 
               

        }
        else
        {
            // A reply with success false becomes an exception, and Page_Load logs its message.
            throw new Exception("Response fail from API");
        }
    }

    /// <summary>
    /// Both values come from clsSolarRadiation with the same coordinates and a third argument of 0.
    /// They set the Tmax and Tmin that both estimates use.
    /// </summary>
    public void TmaxTmin(string latitude, string longitude)
    {

        Tmax = clsSolarRadiation.GetMaxTemp(latitude, longitude, 0);
        Tmin = clsSolarRadiation.GetMinTemp(latitude, longitude, 0);


    }
}
	

/// <summary>
/// The @ prefix lets a C# property be named long, matching the JSON key.
/// </summary>
public class Loc
{
    public double @long { get; set; }
    public double lat { get; set; }
}

/// <summary>
/// Maps four forecast values, each read from the first period.
/// </summary>
public class Period
{
    public double maxTempC { get; set; }
    public double humidity { get; set; }
    public double pressureMB { get; set; }
    public double pop { get; set; }
}

public class Profile
{
    public string tz { get; set; }
}

/// <summary>
/// Describes one forecast location; GetDataFromAerisApi reads only periods[0].
/// </summary>
public class Response
{
    public Loc loc { get; set; }
    public string interval { get; set; }
    public List<Period> periods { get; set; }
    public Profile profile { get; set; }
}

/// <summary>
/// The top-level reply. Success is checked before response is indexed, and error is typed as object
/// so any shape deserializes.
/// </summary>
public class RootObject
{
    public bool success { get; set; }
    public object error { get; set; }
    public List<Response> response { get; set; }
}
