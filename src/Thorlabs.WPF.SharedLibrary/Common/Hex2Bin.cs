/*
 * Turns a hex record file read from a text stream into one flat byte array, plus a load address
 * and a run address. GetBinary calls ParseHexFile, which joins the hex digits of every data record
 * into one string, and then ConvertBinary turns each pair of digits into a byte. The first line is
 * read only for the upper address bits. Reading stops at an 01 record or at the end of the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Thorlabs.WPF.SharedLibrary.Common
{
    public class Hex2Bin
    {
        #region Public Methods
        
        /// <summary>
        /// Reads the hex and convert to binary.
        /// </summary>
        /// <param name="HexReader">The hex reader.</param>
        /// <param name="szBin">The bin data array.</param>
        /// <param name="fileStart">The file startAddr.</param>
        /// <param name="runStart">The RunAddr.</param>
        /// <returns></returns>
        public static Boolean GetBinary(StreamReader HexReader, out byte[] szBin, out UInt32 fileStart, out UInt32 runStart)
        {
            fileStart = 0;
            runStart = 0;
            szBin = null;
            String szHex = "";
            // On a false result szBin stays null. Malformed numbers throw rather than return
            // false.
            Boolean isSucc = ParseHexFile(HexReader, out szHex, out fileStart, out runStart);
            if (isSucc == false)
            {
                return false;
            }
            szBin = ConvertBinary(szHex);
            return true;
        }
        #endregion

        #region Private Methods
        private static Boolean ParseHexFile(StreamReader HexReader, out String szHex, out UInt32 fileStart, out UInt32 runStart)
        {
            int iTotal = 0;
            fileStart = 0;
            runStart = 0;
            szHex = "";
            String strCurLine;
            bool bFinRead = false;
            StringBuilder sbRecord = new StringBuilder();
            if (HexReader == null)
            {
                return false;
            }
            // Read the first line.
            strCurLine = HexReader.ReadLine(); // 02 0000 04 0004 F6
            // The data field lies between the 9-character header and the 2-character checksum;
            // "0004" becomes "00040000", that is 0x40000. This line is not checked for ':' or for
            // its record type.
            fileStart = UInt32.Parse(strCurLine.Substring(9, strCurLine.Length - 11) + "0000", System.Globalization.NumberStyles.HexNumber);
            while (true)
            {
                strCurLine = HexReader.ReadLine();
                if (strCurLine == null) break;
                // Every record line after the first must begin with ':', or the whole parse fails.
                if (!strCurLine.Substring(0, 1).Equals(":"))
                {
                    return false;
                }
                int nLen = int.Parse(strCurLine.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                int nOffset = int.Parse(strCurLine.Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
                String strRecord = strCurLine.Substring(7, 2);
                switch (strRecord)
                {
                    case "00":
                        {
                            // Data
                            String szData = strCurLine.Substring(9, strCurLine.Length - 11);
                            // iTotal counts bytes, while sbRecord holds two characters per byte.
                            // If iTotal is 16 and the offset is 20, eight '0' characters are
                            // padded in so the data lands at its address.
                            if (nOffset > iTotal)
                            {
                                sbRecord.Append('0', (nOffset - iTotal) * 2);
                                iTotal = nOffset;
                            }
                            else if (nOffset < iTotal)
                            {
                                // An offset behind the current end drops the trailing characters
                                // past that offset, so the new data replaces them.
                                sbRecord.Remove(sbRecord.Length - (iTotal - nOffset) * 2, (iTotal - nOffset) * 2);
                                iTotal = nOffset;
                            }
                            sbRecord.Append(szData);
                            iTotal += nLen;
                            break;
                        }
                    case "01":
                        {
                            bFinRead = true;
                            break;
                        }
                    case "02":
                        {
                            // Skip
                            break;
                        }
                    case "03":
                        {
                            // Skip
                            break;
                        }
                    case "04":
                        {
                            // Update Curr_Base
                            iTotal = 0;
                            break;
                        }
                    case "05":
                        {
                            // RunAddr : 05 0000 05 0000 0033 AF
                            // 0000 0033
                            runStart = UInt32.Parse(strCurLine.Substring(9, strCurLine.Length - 11), System.Globalization.NumberStyles.HexNumber);
                            break;
                        }
                    default:
                        {
                            // Any record type outside 00 to 05 makes the parse fail.
                            return false;
                        }
                }
                if (bFinRead)
                {
                    break;
                }
            }
            HexReader.Close();
            szHex = sbRecord.ToString();
            return true;
        }
        private static byte[] ConvertBinary(string szHex)
        {
            // Each even index yields one byte, so "0A1B" becomes {0x0A, 0x1B}.
            return Enumerable
                .Range(0, szHex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => System.Convert.ToByte(szHex.Substring(x, 2), 16))
                .ToArray();
        }
        #endregion
    }
}
