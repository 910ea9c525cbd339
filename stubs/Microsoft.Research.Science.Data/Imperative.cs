// Stand-in for the outside Microsoft.Research.Science.Data library, which can't be had here: the Imperative namespace's typed read.
using System;

namespace Microsoft.Research.Science.Data.Imperative
{
    public static class DataSetExtensions
    {
        /// <summary>The named variable's values, cast to the array type asked for (e.g. double[] or float[,,]).</summary>
        public static T GetData<T>(this DataSet dataSet, string variableName)
        {
            return (T)(object)dataSet.Variables[variableName].GetData();
        }
    }
}
