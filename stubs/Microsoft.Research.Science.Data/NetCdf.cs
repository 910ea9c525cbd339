// Stand-in for the outside Microsoft.Research.Science.Data library, which can't be had here: the calls into Debian's libnetcdf.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Research.Science.Data
{
    internal static class NetCdf
    {
        const string Lib = "libnetcdf.so.19";
        public const int NC_NOWRITE = 0;
        public const int NC_MAX_NAME = 256;
        public const int NC_MAX_VAR_DIMS = 1024;

        [DllImport(Lib)] static extern int nc_open(string path, int mode, out int ncid);
        [DllImport(Lib)] static extern int nc_close(int ncid);
        [DllImport(Lib)] static extern int nc_inq(int ncid, out int ndims, out int nvars, out int ngatts, out int unlimdimid);
        [DllImport(Lib)] static extern int nc_inq_var(int ncid, int varid, StringBuilder name, out int xtype, out int ndims, [Out] int[] dimids, out int natts);
        [DllImport(Lib)] static extern int nc_inq_dimlen(int ncid, int dimid, out UIntPtr len);
        [DllImport(Lib)] static extern int nc_get_var(int ncid, int varid, IntPtr data);
        [DllImport(Lib)] static extern IntPtr nc_strerror(int status);

        static void Check(int status, string what)
        {
            if (status != 0)
                throw new InvalidOperationException(what + ": " + Marshal.PtrToStringAnsi(nc_strerror(status)));
        }

        public static int Open(string path)
        {
            int ncid;
            Check(nc_open(path, NC_NOWRITE, out ncid), "nc_open " + path);
            return ncid;
        }

        public static void Close(int ncid)
        {
            nc_close(ncid);
        }

        public static int VariableCount(int ncid)
        {
            int ndims, nvars, ngatts, unlim;
            Check(nc_inq(ncid, out ndims, out nvars, out ngatts, out unlim), "nc_inq");
            return nvars;
        }

        /// <summary>Name, external type and dimension lengths of one variable.</summary>
        public static void InquireVariable(int ncid, int varid, out string name, out int xtype, out int[] shape)
        {
            var sb = new StringBuilder(NC_MAX_NAME + 1);
            var dimids = new int[NC_MAX_VAR_DIMS];
            int ndims, natts;
            Check(nc_inq_var(ncid, varid, sb, out xtype, out ndims, dimids, out natts), "nc_inq_var");
            name = sb.ToString();
            shape = new int[ndims];
            for (int i = 0; i < ndims; i++)
            {
                UIntPtr len;
                Check(nc_inq_dimlen(ncid, dimids[i], out len), "nc_inq_dimlen");
                shape[i] = checked((int)len.ToUInt64());
            }
        }

        /// <summary>The .NET element type that holds values of a netCDF external type.</summary>
        public static Type ClrType(int xtype)
        {
            switch (xtype)
            {
                case 1: return typeof(sbyte);   // NC_BYTE
                case 3: return typeof(short);   // NC_SHORT
                case 4: return typeof(int);     // NC_INT
                case 5: return typeof(float);   // NC_FLOAT
                case 6: return typeof(double);  // NC_DOUBLE
                case 7: return typeof(byte);    // NC_UBYTE
                case 8: return typeof(ushort);  // NC_USHORT
                case 9: return typeof(uint);    // NC_UINT
                case 10: return typeof(long);   // NC_INT64
                case 11: return typeof(ulong);  // NC_UINT64
                default: throw new NotSupportedException("netCDF type " + xtype + " is not supported.");
            }
        }

        /// <summary>Reads the whole variable, in its own type, into an array shaped like it (rank 0 reads as one element).</summary>
        public static Array ReadAll(int ncid, int varid, int xtype, int[] shape)
        {
            Array data = Array.CreateInstance(ClrType(xtype), shape.Length == 0 ? new[] { 1 } : shape);
            if (data.Length == 0)
                return data;
            GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // A pinned array of any rank is one block in row-major order, which is netCDF's order too.
                Check(nc_get_var(ncid, varid, pin.AddrOfPinnedObject()), "nc_get_var");
            }
            finally
            {
                pin.Free();
            }
            return data;
        }
    }
}
