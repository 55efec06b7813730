using D700D800Wrapper.Define.D700;
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace BrariVex
{
    /// <summary>
    /// Provides functionality for parsing and retrieving error information from a specified error table based on model and language identifiers.
    /// </summary>
    /// <remarks>The ErrorInfoParser loads error messages, control information, and macro definitions for a specific printer model and language combination, enabling retrieval and dynamic substitution of error content at runtime. All error lookups and parameter substitutions are performed according to the configuration provided at construction. This class is thread-compatible; however, concurrent access is not synchronized internally.</remarks>
    public class ErrorInfoParser
    {
        /// <summary>
        /// Capacity handed to GetPrivateProfileString as the buffer size, so any table value longer
        /// than 600 characters comes back cut short.
        /// </summary>
        private static readonly Int32 nMaxCharSize = 601;

        //Macro character string to search from message
        private static readonly String sMacroPattern1 = "$MACRO_NUMBER$";
        /// <summary>
        /// Matches one whole "$MACRO_xxx$" token; the name inside cannot contain '$', so two
        /// adjacent macros match separately.
        /// </summary>
        private static readonly String sMacroPattern2 = @"\$MACRO_[^\$]+\$";

        //KeyName of Registry
        private static readonly String sKeyNameModel_SLD700 = "MIVOLIX\\SL-D700";
        private static readonly String sKeyNameModel_SLD800 = "MIVOLIX\\SL-D800 Series";
        /// <summary>
        /// On a 64-bit OS the driver keys are read from the 32-bit registry view, hence the
        /// Wow6432Node prefix.
        /// </summary>
        private static readonly String sKeyName64OS = @"SOFTWARE\Wow6432Node\";
        private static readonly String sKeyName32OS = @"SOFTWARE\";
        private static readonly String sKeyNameEn = "ErrorTable_EN";
        private static readonly String sKeyNameJp = "ErrorTable_JP";
        private static readonly String sKeyNameFr = "ErrorTable_FR";
        private static readonly String sKeyNameDe = "ErrorTable_DE";
        private static readonly String sKeyNameNl = "ErrorTable_NL";
        private static readonly String sKeyNameIt = "ErrorTable_IT";
        private static readonly String sKeyNameEs = "ErrorTable_ES";
        private static readonly String sKeyNamePt = "ErrorTable_PT";
        private static readonly String sKeyNameTr = "ErrorTable_TR";
        private static readonly String sKeyNameRu = "ErrorTable_RU";
        private static readonly String sKeyNameCn = "ErrorTable_ZH-CN";
        private static readonly String sKeyNameTw = "ErrorTable_ZH-TW";
        private static readonly String sKeyNameKo = "ErrorTable_KO";

        //KeyName of IniFile
        private static readonly String sKeyNameErrorID = "ErrorID";
        private static readonly String sKeyNameNumberOfButton = "NumberOfButton";
        private static readonly String sKeyNameAutoRecovery = "AutoRecovery";
        private static readonly String sKeyNameButtonString1 = "ButtonString1";
        private static readonly String sKeyNameButtonString2 = "ButtonString2";
        private static readonly String sKeyNameButtonString3 = "ButtonString3";
        private static readonly String sKeyNameButtonString4 = "ButtonString4";
        private static readonly String sKeyNameMessage1 = "Message1";
        private static readonly String sKeyNameMessage2 = "Message2";
        private static readonly String sKeyNameMessage3 = "Message3";
        private static readonly String sKeyNameComment = "Comment";

        /// <summary>
        /// ErrorTablePath
        /// </summary>
        private String strErrorTablePath { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ErrorInfoParser(MODELID inModelID, LANGID inLangID)
        {
            // Resolves the table path once; every later lookup in this instance reads that same
            // file.
            SetErrorTablePath(inModelID, inLangID);
        }

        /// <summary>
        /// Retrieves error-related information from the error table based on the specified event code and parameters.
        /// </summary>
        /// <remarks>If the specified event code is not defined in the error table, an exception is thrown. The method populates all relevant fields of the ErrorInfo object, including error ID, event ID, button strings, messages, comments, and auto-recovery settings. Macro strings in the messages are replaced using the provided event parameters.</remarks>
        /// <param name="out_ErrorInfo">A reference that receives the error information associated with the specified event code, including error ID, event ID, button options, messages, and recovery settings.</param>
        /// <param name="in_EventID">The event code to look up in the error table. Must correspond to a defined error event.</param>
        /// <param name="in_EventParameter">An array of integer parameters used to substitute macro strings within the event message. The array must contain values for all macros referenced in the event message.</param>
        /// <exception cref="Exception">Thrown if the specified event code is not defined in the error table.</exception>
        public void GetErrorInfo(ref ErrorInfo out_ErrorInfo,
                                                   Int32 in_EventID,
                                                   Int32[] in_EventParameter)
        {
            // One buffer is shared by all lookups below; each GetString clears it before reuse.
            StringBuilder objStringBuilder = new StringBuilder(nMaxCharSize);

            //Acquisition of ErrorID
            GetString(out out_ErrorInfo.ErrorID, ref objStringBuilder, in_EventID.ToString(), sKeyNameErrorID);

            // An empty ErrorID is the only sign that the event section is absent, since GetString
            // returns "" rather than null for a missing key.
            if (out_ErrorInfo.ErrorID.Length <= 0)
            {
                throw new System.Exception("Event code " + in_EventID + " is not defined");
            }

            out_ErrorInfo.EventID = in_EventID;

            //Acquisition of NumberOfButton
            GetValue(out out_ErrorInfo.NumberOfButton, ref objStringBuilder, in_EventID.ToString(), sKeyNameNumberOfButton);

            //Acquisition of AutoRecovery
            GetValue(out out_ErrorInfo.AutoRecovery, ref objStringBuilder, in_EventID.ToString(), sKeyNameAutoRecovery);

            //Acquisition of ButtonString1 - 4
            GetString(out out_ErrorInfo.ButtonString1, ref objStringBuilder, in_EventID.ToString(), sKeyNameButtonString1);
            GetString(out out_ErrorInfo.ButtonString2, ref objStringBuilder, in_EventID.ToString(), sKeyNameButtonString2);
            GetString(out out_ErrorInfo.ButtonString3, ref objStringBuilder, in_EventID.ToString(), sKeyNameButtonString3);
            GetString(out out_ErrorInfo.ButtonString4, ref objStringBuilder, in_EventID.ToString(), sKeyNameButtonString4);

            //Acquisition of Message1 - 3
            GetString(out out_ErrorInfo.Message1, ref objStringBuilder, in_EventID.ToString(), sKeyNameMessage1);
            // Each message is expanded right after it is read, because the shared buffer is
            // overwritten by the next lookup.
            ConvertMacro(ref out_ErrorInfo.Message1, ref objStringBuilder, in_EventParameter);                //Conversion processing of Macro strings
            GetString(out out_ErrorInfo.Message2, ref objStringBuilder, in_EventID.ToString(), sKeyNameMessage2);
            ConvertMacro(ref out_ErrorInfo.Message2, ref objStringBuilder, in_EventParameter);                //Conversion processing of Macro strings
            GetString(out out_ErrorInfo.Message3, ref objStringBuilder, in_EventID.ToString(), sKeyNameMessage3);
            ConvertMacro(ref out_ErrorInfo.Message3, ref objStringBuilder, in_EventParameter);                //Conversion processing of Macro strings

            //Acquisition of Comment
            GetString(out out_ErrorInfo.Comment, ref objStringBuilder, in_EventID.ToString(), sKeyNameComment);
        }

        /// <summary>
        /// Retrieves a string value from a profile section and key into the specified result variable.
        /// </summary>
        /// <remarks>The method clears and reuses the provided StringBuilder object for performance. The resulting string replaces any escaped newline sequences ("\n") with actual newline characters.</remarks>
        /// <param name="out_strResult">When this method returns, contains the string value associated with the specified key in the profile section, or an empty string if the key is not found.</param>
        /// <param name="io_objStringBuilder">A StringBuilder instance used as a buffer for retrieving and processing the string. This object is cleared and reused.</param>
        /// <param name="in_strSecName">The name of the profile section from which to retrieve the key value.</param>
        /// <param name="in_strKeyName">The name of the key whose associated value is to be retrieved from the specified section.</param>
        private void GetString(out string out_strResult,
                                       ref StringBuilder io_objStringBuilder,
                                       string in_strSecName,
                                       string in_strKeyName)
        {
            // Without clearing, leftover text from the previous key could remain in the buffer.
            io_objStringBuilder.Clear();

            IniFileHandler.GetPrivateProfileString(in_strSecName,
                                                            in_strKeyName,
                                                            null,
                                                            io_objStringBuilder,
                                                            (UInt32)io_objStringBuilder.Capacity,
                                                            strErrorTablePath);

            //Convert part which is written as "\ n" to Return Code(\r\n)
            io_objStringBuilder = io_objStringBuilder.Replace(@"\n", Environment.NewLine);

            out_strResult = io_objStringBuilder.ToString();
        }

        /// <summary>
        /// Retrieves an integer value from a specified profile section and key, and outputs the result.
        /// </summary>
        /// <remarks>The method uses the path specified by strErrorTablePath to locate the profile file. If the specified section or key does not exist, a default value of zero is returned.</remarks>
        /// <param name="out_nResult">When this method returns, contains the integer value associated with the specified key in the profile section. If the key is not found, returns zero.</param>
        /// <param name="io_StringBuilderObj">A StringBuilder used as a buffer for internal operations. Not used for input or output of the result value.</param>
        /// <param name="in_strSecName">The name of the profile section containing the key to retrieve.</param>
        /// <param name="in_strKeyName">The name of the key whose integer value is to be retrieved from the specified section.</param>
        private void GetValue(out UInt32 out_nResult,
                                       ref StringBuilder io_StringBuilderObj,
                                       String in_strSecName,
                                       String in_strKeyName)
        {
            // A missing key or a non-numeric value yields the default 0.
            out_nResult = IniFileHandler.GetPrivateProfileInt(
                                                                    in_strSecName,
                                                                    in_strKeyName,
                                                                    0,
                                                                    strErrorTablePath);
        }

        /// <summary>
        /// Replaces macro placeholders within the specified message string with provided event parameter values.
        /// </summary>
        /// <remarks>The method first substitutes the first parameter for the macro number pattern, then replaces other macro patterns in order of appearance. The method modifies the supplied message string in place.</remarks>
        /// <param name="io_strMessage">A reference to the message string containing macro placeholders to be replaced. The string is updated with the replaced values.</param>
        /// <param name="io_objStringBuilder">A StringBuilder instance used for efficient string manipulation during macro replacement.</param>
        /// <param name="in_EventParameter">An array of integer parameters used to supply values for macro replacement. The first element is used for the macro number, and the elements in order correspond to the other macros in the message.</param>
        private void ConvertMacro(ref string io_strMessage,
                                           ref StringBuilder io_objStringBuilder,
                                           Int32[] in_EventParameter)
        {
            //Replacement for MacroNumber
            io_strMessage = io_strMessage.Replace(sMacroPattern1, in_EventParameter[0].ToString());

            //No conversion process required if the macro is not included
            if (!Regex.IsMatch(io_strMessage, sMacroPattern2))
            {
                // Messages without named macros return untrimmed; only the path that substitutes
                // macros trims.
                return;
            }

            // Matches are gathered once, before any substitution, so the index i pairs the i-th
            // macro in the original text with in_EventParameter[i].
            MatchCollection matches = Regex.Matches(io_strMessage, sMacroPattern2);
            String strReplacement = String.Empty;

            for (int i = 0; i < matches.Count; i++)
            {
                //"$MACRO_A$" -> Convert to "MACRO_A"
                String strMacroName = matches[i].Value.Replace("$", "");

                //Acquire replacement character from IniFile
                this.GetString(out strReplacement, ref io_objStringBuilder, strMacroName, in_EventParameter[i].ToString());

                //Replacement
                ConvertMacro_sub(ref io_strMessage, strReplacement);
            }

            // Trimming removes whitespace left at the ends when a macro expands to an empty or
            // padded string.
            io_strMessage = io_strMessage.Trim();
        }

        private void ConvertMacro_sub(ref String io_strMessage, String in_strReplacement)
        {
            Int32 nCount = 1;
            Int32 nStartAt = 0;
            Regex objRegex = new Regex(sMacroPattern2);

            // Count 1 from position 0 replaces only the earliest remaining match.
            io_strMessage = objRegex.Replace(io_strMessage, in_strReplacement, nCount, nStartAt);
        }

        /// <summary>
        /// Sets the file path to the error table resource based on the specified printer model and language identifiers.
        /// </summary>
        /// <remarks>The path is read from the registry entry of the printer driver for the specified model and language.</remarks>
        /// <param name="inModelID">The identifier of the printer model for which to select the corresponding error table resource.</param>
        /// <param name="inLangID">The language identifier for which to select the corresponding error table resource. Specify LANGID.SYSTEM to use the system's current language.</param>
        /// <exception cref="NullReferenceException">Thrown if the registry key for the error table path is not found for the specified model.</exception>
        /// <exception cref="Exception">Thrown if the registry value for the error table path is not found for the specified language.</exception>
        private void SetErrorTablePath(MODELID inModelID, LANGID inLangID)
        {
            String sKeyNameModel;
            if (inModelID == MODELID.SLD700)
            {
                sKeyNameModel = sKeyNameModel_SLD700;
            }
            else if (inModelID == MODELID.SLD800)
            {
                sKeyNameModel = sKeyNameModel_SLD800;
            }
            else
            {
                // An unrecognised model leaves only the bare "SOFTWARE\" prefix as the key path.
                sKeyNameModel = "";
            }

            String sKeyNameOS;
            if (Environment.Is64BitOperatingSystem)
            {
                sKeyNameOS = sKeyName64OS + sKeyNameModel;
            }
            else
            {
                sKeyNameOS = sKeyName32OS + sKeyNameModel;
            }

            // SYSTEM is resolved here from the current UI culture before the language key is
            // chosen.
            LANGID langID = ((inLangID == LANGID.SYSTEM) ? GetSystemLanguage() : inLangID);

            String sKeyNameLanguages;

            switch (langID)
            {
                case LANGID.EN:
                    sKeyNameLanguages = sKeyNameEn;
                    break;
                case LANGID.JP:
                    sKeyNameLanguages = sKeyNameJp;
                    break;
                case LANGID.FR:
                    sKeyNameLanguages = sKeyNameFr;
                    break;
                case LANGID.DE:
                    sKeyNameLanguages = sKeyNameDe;
                    break;
                case LANGID.NL:
                    sKeyNameLanguages = sKeyNameNl;
                    break;
                case LANGID.IT:
                    sKeyNameLanguages = sKeyNameIt;
                    break;
                case LANGID.ES:
                    sKeyNameLanguages = sKeyNameEs;
                    break;
                case LANGID.PT:
                    sKeyNameLanguages = sKeyNamePt;
                    break;
                case LANGID.TR:
                    sKeyNameLanguages = sKeyNameTr;
                    break;
                case LANGID.RU:
                    sKeyNameLanguages = sKeyNameRu;
                    break;
                case LANGID.CN:
                    sKeyNameLanguages = sKeyNameCn;
                    break;
                case LANGID.TW:
                    sKeyNameLanguages = sKeyNameTw;
                    break;
                case LANGID.KO:
                    sKeyNameLanguages = sKeyNameKo;
                    break;
                default:
                    // Any language without its own table falls back to English.
                    sKeyNameLanguages = sKeyNameEn;
                    break;
            }

            try
            {
                using Microsoft.Win32.RegistryKey RegistryKeyObj = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sKeyNameOS);
                // OpenSubKey returns null when the key is absent; the dereference here then raises
                // the NullReferenceException caught below.
                strErrorTablePath = RegistryKeyObj.GetValue(sKeyNameLanguages) as String;

                if (strErrorTablePath == null)
                {
                    // This is thrown before Close; the using declaration closes the key on this path.
                    throw new Exception("Mo registry key for Mivolix's error table " + sKeyNameLanguages);
                }

                RegistryKeyObj.Close();
            }
            catch (NullReferenceException)
            {
                // Only a missing model key lands here; a missing language value escapes as the
                // plain Exception above.
                throw new NullReferenceException("Mo registry key for Mivolix's error table" + sKeyNameOS);
            }
        }

        private LANGID GetSystemLanguage()
        {
            LANGID id;
            int lang = CultureInfo.CurrentUICulture.LCID;
            // The low byte of an LCID is the primary language, so all regional variants, such as
            // 0x040C and 0x080C for French, map to the same table.
            switch (lang & 0x00FF)
            {
                case 0x0011: //Japanese
                    id = LANGID.JP;
                    break;
                case 0x000C: //French
                    id = LANGID.FR;
                    break;
                case 0x0007: //German
                    id = LANGID.DE;
                    break;
                case 0x0013: //Dutch
                    id = LANGID.NL;
                    break;
                case 0x0010: //Italian
                    id = LANGID.IT;
                    break;
                case 0x000A: //Spanish
                    id = LANGID.ES;
                    break;
                case 0x0016: //Portuguese
                    id = LANGID.PT;
                    break;
                case 0x001F: //Turkish
                    id = LANGID.TR;
                    break;
                case 0x0019: //Russian
                    id = LANGID.RU;
                    break;
                case 0x0004: //Chinese
                    // Chinese is the only language that needs the full LCID, because the script,
                    // simplified or traditional, is set by region.
                    switch (lang)
                    {
                        case 0x0804: //Simplified Chinese
                            id = LANGID.CN;
                            break;
                        case 0x0404: //Traditional Chinese
                            id = LANGID.TW;
                            break;
                        case 0x7C04: //Traditional Chinese
                            id = LANGID.TW;
                            break;
                        default:
                            // Chinese regions not listed here default to simplified.
                            id = LANGID.CN; //Simplified Chinese
                            break;
                    }
                    break;
                case 0x0012: //Korean
                    id = LANGID.KO;
                    break;
                default:
                    // Unlisted languages use English, as SetErrorTablePath does.
                    id = LANGID.EN; //English
                    break;
            }
            return id;
        }
    }
}
