// Stand-in for the outside Microsoft.Research.Science.Data library, which can't be had here: a read-only data set over one netCDF file.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Research.Science.Data
{
    /// <summary>
    /// A netCDF file opened for reading. The file is opened only while the variables are listed
    /// and while a variable's data is read, so no handle stays open between calls.
    /// </summary>
    public class DataSet : IDisposable
    {
        readonly string path;

        DataSet(string path)
        {
            this.path = path;
            var list = new List<Variable>();
            int ncid = NetCdf.Open(path);
            try
            {
                int count = NetCdf.VariableCount(ncid);
                for (int varid = 0; varid < count; varid++)
                {
                    string name;
                    int xtype;
                    int[] shape;
                    NetCdf.InquireVariable(ncid, varid, out name, out xtype, out shape);
                    list.Add(new Variable(this, varid, name, xtype, shape));
                }
            }
            finally
            {
                NetCdf.Close(ncid);
            }
            Variables = new VariableCollection(list);
        }

        public static DataSet Open(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            return new DataSet(path);
        }

        public string URI { get { return path; } }

        /// <summary>The variables in netCDF variable id order.</summary>
        public VariableCollection Variables { get; private set; }

        internal Array ReadVariable(Variable v)
        {
            int ncid = NetCdf.Open(path);
            try
            {
                return NetCdf.ReadAll(ncid, v.ID, v.XType, v.GetShape());
            }
            finally
            {
                NetCdf.Close(ncid);
            }
        }

        public void Dispose() { }
    }

    public class VariableCollection : IEnumerable<Variable>
    {
        readonly List<Variable> items;

        internal VariableCollection(List<Variable> items) { this.items = items; }

        public int Count { get { return items.Count; } }

        public Variable this[int index] { get { return items[index]; } }

        public Variable this[string name]
        {
            get
            {
                foreach (Variable v in items)
                    if (v.Name == name)
                        return v;
                throw new KeyNotFoundException("No variable named " + name + ".");
            }
        }

        public IEnumerator<Variable> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Variable
    {
        readonly DataSet dataSet;
        readonly int[] shape;

        internal Variable(DataSet dataSet, int id, string name, int xtype, int[] shape)
        {
            this.dataSet = dataSet;
            ID = id;
            Name = name;
            XType = xtype;
            this.shape = shape;
        }

        internal int XType { get; private set; }

        /// <summary>The netCDF variable id.</summary>
        public int ID { get; private set; }
        public string Name { get; private set; }
        public int Rank { get { return shape.Length; } }
        public Type TypeOfData { get { return NetCdf.ClrType(XType); } }
        public DataSet DataSet { get { return dataSet; } }

        public int[] GetShape() { return (int[])shape.Clone(); }

        /// <summary>All the values, as an array of the variable's own element type and rank.</summary>
        public Array GetData() { return dataSet.ReadVariable(this); }

        public override string ToString() { return Name; }
    }
}
