/*
 * Defines the AutoLISP result-buffer type codes and a helper that pulls the strings out of one
 * top-level list inside a result buffer. GetStringListAtIndex walks the buffer once with its
 * enumerator. It counts top-level elements and tracks list nesting through the RTLB and RTLE
 * markers, then reads the strings of the list found at the requested index.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ACE.LispUtil
{
    public class ResultBufferHelper
    {
        #region Public Enumerations
        /// <summary>
        /// Values are cast to int to compare with or build TypedValue.TypeCode; RTLB and RTLE mark
        /// the start and end of a list.
        /// </summary>
        public enum TypeCode //: int
        {
            RTNONE = 5000,
            RTREAL = 5001,
            RTPOINT = 5002,
            RTSHORT = 5003,
            RTANG = 5004,
            RTSTR = 5005,
            RTENAME = 5006,
            RTPICKS = 5007,
            RTORINT = 5008,
            RT3DPOINT = 5009,
            RTLONG = 5010,
            RTVOID = 5014,
            RTLB = 5016,
            RTLE = 5017,
            RTDOTE = 5018,
            RTNIL = 5019,
            RTDXF0 = 5020,
            RTT = 5021,
            RTRESBUF = 5023,
            RTMODELESS = 5027
        }
        #endregion // Public Enumerations

        #region Public Helper
        /// <summary>
        /// Returns an empty list when rb is null, when index is past the last top-level element, or
        /// when that element is not a list; collected strings are upper-cased.
        /// </summary>
        public static List<String> GetStringListAtIndex(ResultBuffer rb, int index)
        {
            List<String> strCollection = new List<String>();
            if (null != rb)
            {
                ResultBufferEnumerator rbEnum = rb.GetEnumerator();
                if ((Object)rbEnum != null)
                {
                    int currElem = 0, nestingDepth = 0;
                    Boolean foundItem = false;
                    while (rbEnum.MoveNext())
                    {
                        TypedValue cur = rbEnum.Current;
                        if ((int)ResultBufferHelper.TypeCode.RTLB == cur.TypeCode)  // "("
                        {
                            // Example: for the buffer "A" ( "B" "C" ) with index 1, "A" raises
                            // currElem to 1, then this RTLB at depth 0 matches and the scan stops
                            // with foundItem set.
                            if (nestingDepth == 0 && currElem == index)    // start of list at index
                            {
                                foundItem = true;
                                break;
                            }
                            nestingDepth++;
                        }
                        else if ((int)ResultBufferHelper.TypeCode.RTLE == cur.TypeCode)   // ")"
                        {
                            nestingDepth--;
                            if (nestingDepth == 0)
                            {
                                currElem++;
                            }
                        }
                        else
                        {
                            if (nestingDepth == 0)
                            {
                                currElem++;
                            }
                        }
                        // Once currElem passes index, the element at index was an atom or an
                        // already closed list, so the search ends without a match.
                        if (currElem > index)
                        {
                            break;
                        }
                    }
                    if (foundItem)
                    {
                        // Reads until the first RTLE, so a nested sublist's strings are included
                        // and its closing marker ends the read; non-string items are skipped.
                        while (rbEnum.MoveNext())
                        {
                            TypedValue cur = rbEnum.Current;
                            if ((int)ResultBufferHelper.TypeCode.RTLE == cur.TypeCode)   // ")"
                            {
                                break;
                            }
                            if ((int)ResultBufferHelper.TypeCode.RTSTR == cur.TypeCode)   // string
                            {
                                String str = cur.Value.ToString();
                                if (str != null)
                                {
                                    strCollection.Add(str.ToUpper());
                                }
                            }
                        }
                    }
                }
            }
            return strCollection;
        }
        #endregion // Public Helper
    }
}
