/*
 * Reads one value per call from daily netCDF grids of solar exposure, minimum temperature and
 * maximum temperature stored under ~/DataForSolarRadiation, for a point given as latitude and
 * longitude strings. Each method turns the point into grid indices and picks the file for a date
 * ten hours ahead of UTC, shifted by a day offset. When that file is missing, it searches
 * backwards a day at a time. A file below a size threshold, a non-positive exposure or a negative
 * temperature makes the method call itself with an earlier offset. The three methods share the
 * same index arithmetic and search but differ in variable index, array shape and threshold.
 */
using System;
using System.Web;
using Microsoft.Research.Science.Data;
using Microsoft.Research.Science.Data.Imperative;
using System.IO;


/// <summary>
/// Reads the BOM's daily netCDF grids of solar exposure and minimum and maximum temperature at a
/// latitude and longitude, going back a day at a time while a grid is missing or incomplete.
/// </summary>
public static class clsSolarRadiation
{
    /// <summary>
    /// A LastDay of zero or more means today, and a negative value starts the search that many days
    /// back. Returns the exposure at the nearest grid cell or at one of its neighbours.
    /// </summary>
    public static double GetSolarRadiation(string slatitude, string slongitude, int LastDay)
    {
        double dblDailyExposure = 0;
        int attempts = 0;
        try
        {
            int dayOffset = 0;
          
            if (LastDay < 0)
            {
                dayOffset = LastDay;
               
            }

            //  latitude = -43.95
            int lat = 679 - Convert.ToInt32(Math.Round(((Math.Abs(-43.95 - Convert.ToDouble(slatitude))) / 0.05), 2));
          
            //  longitude = 112.05
            int lon = Convert.ToInt32((Convert.ToDouble(slongitude) - 112.05) / 0.05);
            
  // Indices come from the lines above. Latitude -33.85 gives abs(-43.95 - (-33.85)) / 0.05 = 202
  // after rounding to two places, so lat = 679 - 202 = 477. Longitude 151.2 gives (151.2 - 112.05)
  // / 0.05, about 783; Convert.ToInt32 rounds to the nearest integer rather than truncating, so
  // lon = 783. The date is UTC plus ten hours, moved by dayOffset, in yyyyMMdd form.
  string fileName = "~/DataForSolarRadiation/IDCKZSDAT0_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + "_dailyExposure.nc";
            
            // When the requested day's file exists, the else branch still steps dayOffset back
            // one, so a retry starts at the previous day. Otherwise the loop probes from yesterday
            // (an offset of 0 becomes -1) back over up to five days.
            if (!File.Exists(HttpContext.Current.Server.MapPath(fileName)))
            {
                while (attempts < 5)
                {
                    if (dayOffset == 0)
                    {
                        dayOffset = -1;
                    }
                    fileName = "~/DataForSolarRadiation/IDCKZSDAT0_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + "_dailyExposure.nc";

                    if (File.Exists(HttpContext.Current.Server.MapPath(fileName)))
                    {
                        break;
                    }
                    else
                    {
                        // attempts counts only the misses in this call. After five misses the loop
                        // ends with fileName naming the last missing day.
                        attempts = attempts + 1;
                        dayOffset = dayOffset + -1;
                    }
                }
            }
            else
            {
                dayOffset = dayOffset + -1;
            }

            FileInfo info = new FileInfo(HttpContext.Current.Server.MapPath(fileName));
            // A file under 4,000,000 bytes is treated as incomplete, and the search restarts from
            // dayOffset. After the loop's break, that is the found day, whose existing file then
            // sends the next call one day further back.
            if (info.Length < 4000000)
            {                
               return clsSolarRadiation.GetSolarRadiation(slatitude, slongitude, dayOffset);
            }

            DataSet Data = DataSet.Open(HttpContext.Current.Server.MapPath(fileName));
            Variable DailyExposure = Data.Variables[0];
            // GetData loads the whole variable into memory, so the dataset can be disposed before
            // indexing. The exposure grid is two-dimensional, indexed [lat, lon].
            Array DailyExposureData = DailyExposure.GetData();
            Data.Dispose();

            // The cast unboxes, so it needs the stored element type to be double.
            dblDailyExposure = (double)DailyExposureData.GetValue(lat, lon);

            // A zero or negative value falls back to the four neighbours in the order row+1,
            // column+1, row-1, column-1, and the first positive one is kept.
            if (dblDailyExposure <= 0)
            {
                dblDailyExposure = (double)DailyExposureData.GetValue(lat + 1, lon);
            }

            if (dblDailyExposure <= 0)
            {
                dblDailyExposure = (double)DailyExposureData.GetValue(lat, lon + 1);
            }

            if (dblDailyExposure <= 0)
            {
                dblDailyExposure = (double)DailyExposureData.GetValue(lat - 1, lon);
            }

            if (dblDailyExposure <= 0)
            {
                dblDailyExposure = (double)DailyExposureData.GetValue(lat, lon - 1);
            }

            // If all five cells are non-positive, an earlier day is tried. This happens only when
            // this call found a file within its five probes.
            if (dblDailyExposure <= 0 && attempts < 5)
            {
                dblDailyExposure = clsSolarRadiation.GetSolarRadiation(slatitude, slongitude, dayOffset);
            }
        }
        catch
        {
            
            // Rethrows the original exception unchanged, so file and index errors reach the
            // caller.
            throw;
          
           
        }
        return dblDailyExposure;
    }

    /// <summary>
    /// Runs the same search as GetSolarRadiation over the minimum-temperature files, whose names
    /// repeat the date twice. It reads variable 1 as a three-dimensional array and uses its first
    /// slice.
    /// </summary>
    public static double GetMinTemp(string slatitude, string slongitude, int LastDay)
    {
        double dblTemperature = 0;
        int attempts = 0;
        int dayOffset = 0;

        if (LastDay < 0)
        {
            dayOffset = LastDay;

        }

        //  latitude = -43.95
        int lat = 679 - Convert.ToInt32(Math.Round(((Math.Abs(-43.95 - Convert.ToDouble(slatitude))) / 0.05), 2));

        //  longitude = 112.05
        int lon = Convert.ToInt32((Convert.ToDouble(slongitude) - 112.05) / 0.05);
     
  string fileName = "~/DataForSolarRadiation/IDCKZNDA90_tmin_mean_r005_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + "_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + ".nc";

        if (!File.Exists(HttpContext.Current.Server.MapPath(fileName)))
        {
            while (attempts < 5)
            {
                if (dayOffset == 0)
                {
                    dayOffset = -1;
                }
                fileName = "~/DataForSolarRadiation/IDCKZNDA90_tmin_mean_r005_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + "_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + ".nc";

                if (File.Exists(HttpContext.Current.Server.MapPath(fileName)))
                {
                    break;
                }
                else
                {
                    attempts = attempts + 1;
                    dayOffset = dayOffset + -1;
                }
            }
        }
        else
        {
            dayOffset = dayOffset + -1;
        }

        FileInfo info = new FileInfo(HttpContext.Current.Server.MapPath(fileName));
        // The size threshold for the temperature files is 700,000 bytes, and a smaller file
        // restarts the search one day back in the same way.
        if (info.Length < 700000)
        {
            return clsSolarRadiation.GetMinTemp(slatitude, slongitude, dayOffset);
        }

        DataSet Data = DataSet.Open(HttpContext.Current.Server.MapPath(fileName));
        Variable Temperature = Data.Variables[1];
        Array TemperatureData = Temperature.GetData();
        Data.Dispose();

        dblTemperature = Convert.ToDouble(TemperatureData.GetValue(0, lat, lon));
        if (dblTemperature < 0 && attempts < 5)
        {
            dblTemperature = clsSolarRadiation.GetMinTemp(slatitude, slongitude, dayOffset);
        }
        return dblTemperature;
    }

    /// <summary>
    /// Follows GetMinTemp step for step over the maximum-temperature files, with the same variable
    /// index, size threshold and retry rule.
    /// </summary>
    public static double GetMaxTemp(string slatitude, string slongitude, int LastDay)
    {
        double dblTemperature = 0;
        int attempts = 0;
        int dayOffset = 0;

        if (LastDay < 0)
        {
            dayOffset = LastDay;

        }

        //  latitude = -43.95
        int lat = 679 - Convert.ToInt32(Math.Round(((Math.Abs(-43.95 - Convert.ToDouble(slatitude))) / 0.05), 2));

        //  longitude = 112.05
        int lon = Convert.ToInt32((Convert.ToDouble(slongitude) - 112.05) / 0.05);

  string fileName = "~/DataForSolarRadiation/IDCKZXDA90_tmax_mean_r005_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + "_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + ".nc";

        if (!File.Exists(HttpContext.Current.Server.MapPath(fileName)))
        {
            while (attempts < 5)
            {
                if (dayOffset == 0)
                {
                    dayOffset = -1;
                }
                fileName = "~/DataForSolarRadiation/IDCKZXDA90_tmax_mean_r005_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + "_" + System.DateTime.UtcNow.AddHours(10).AddDays(dayOffset).ToString("yyyyMMdd") + ".nc";

                if (File.Exists(HttpContext.Current.Server.MapPath(fileName)))
                {
                    break;
                }
                else
                {
                    attempts = attempts + 1;
                    dayOffset = dayOffset + -1;
                }
            }
        }
        else
        {
            dayOffset = dayOffset + -1;
        }

        FileInfo info = new FileInfo(HttpContext.Current.Server.MapPath(fileName));
        if (info.Length < 700000)
        {
            return clsSolarRadiation.GetMaxTemp(slatitude, slongitude, dayOffset);
        }

        DataSet Data = DataSet.Open(HttpContext.Current.Server.MapPath(fileName));
        Variable Temperature = Data.Variables[1];
        Array TemperatureData = Temperature.GetData();
        Data.Dispose();

        // A negative maximum sends the search back a day, but only while attempts is under five.
        dblTemperature = Convert.ToDouble(TemperatureData.GetValue(0, lat, lon));
        if (dblTemperature < 0 && attempts < 5)
        {
            dblTemperature = clsSolarRadiation.GetMaxTemp(slatitude, slongitude, dayOffset);
        }
        return dblTemperature;
    }
} 
