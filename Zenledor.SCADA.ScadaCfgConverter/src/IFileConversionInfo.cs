/*
 * Describes per-file conversion outcomes. ConvertedFile is the mutable internal record of a source
 * and destination name, flags, result, warnings and exception. FileConversionInfo is the public
 * read-only view exposed through IFileConversionInfo, built from a result, a warning list and an
 * exception.
 */
using System;
using System.Collections.Generic;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    public enum FileConversionResult
    {
        Converted,
        Failed,
        NotFound,
        NotSupported,
        NotProcessed,
    }


    public interface IFileConversionInfo
    {
        FileConversionResult FileConversionResult { get; }

        List<string> Warnings { get; }

        Exception Exception { get; }
    }


    /// <summary>
    /// Result and Exception have setters, while names and flags are fixed at construction; Warnings
    /// returns the live list for callers to append to.
    /// </summary>
    class ConvertedFile
    {
        private string m_SrcFileName;

        private string m_DstFileName;

        private bool m_NeedToConvert;

        private bool m_SystemCfgFile;

        private FileConversionResult m_FileConversionResult;

        private List<string> m_Warnings = new List<string>();

        private Exception m_Exception;


        /// <summary>
        /// Leaves SystemCfgFile false; the other constructor sets it.
        /// </summary>
        public ConvertedFile(string srcFileName, string dstFileName, bool needToConvert, FileConversionResult fileConversionResult)
        {
            m_SrcFileName = srcFileName;
            m_DstFileName = dstFileName;
            m_NeedToConvert = needToConvert;
            m_SystemCfgFile = false;
            m_FileConversionResult = fileConversionResult;
        }

        public ConvertedFile(string srcFileName, string dstFileName, bool needToConvert, bool systemCfgFile, FileConversionResult fileConversionResult)
        {
            m_SrcFileName = srcFileName;
            m_DstFileName = dstFileName;
            m_NeedToConvert = needToConvert;
            m_SystemCfgFile = systemCfgFile;
            m_FileConversionResult = fileConversionResult;
        }


        public string SrcFileName
        {
            get
            {
                return m_SrcFileName;
            }
        }

        public string DstFileName
        {
            get
            {
                return m_DstFileName;
            }
        }

        public bool NeedToConvert
        {
            get
            {
                return m_NeedToConvert;
            }
        }

        public bool SystemCfgFile
        {
            get
            {
                return m_SystemCfgFile;
            }
        }

        public FileConversionResult FileConversionResult
        {
            get
            {
                return m_FileConversionResult;
            }
            set
            {
                m_FileConversionResult = value;
            }
        }

        public List<string> Warnings
        {
            get
            {
                return m_Warnings;
            }
        }

        public Exception Exception
        {
            get
            {
                return m_Exception;
            }
            set
            {
                m_Exception = value;
            }
        }
    }


    class FileConversionInfo : IFileConversionInfo
    {
        private FileConversionResult m_FileConversionResult;

        private List<string> m_Warnings = new List<string>();

        private Exception m_Exception;


        /// <summary>
        /// Copies the warning entries into its own list, so later changes to the passed list do not
        /// show; a null list makes AddRange throw ArgumentNullException. The exception is stored as
        /// given and may be null.
        /// </summary>
        public FileConversionInfo(FileConversionResult fileConversionResult, List<string> warnings, Exception exception)
        {
            m_FileConversionResult = fileConversionResult;
            m_Warnings.AddRange(warnings);
            m_Exception = exception;
        }


        /// <summary>
        /// Members are implemented explicitly, so they are reachable only through an
        /// IFileConversionInfo reference.
        /// </summary>
        FileConversionResult IFileConversionInfo.FileConversionResult
        {
            get
            {
                return m_FileConversionResult;
            }
        }

        /// <summary>
        /// Returns the internal list itself, so a caller can still add to it.
        /// </summary>
        List<string> IFileConversionInfo.Warnings
        {
            get
            {
                return m_Warnings;
            }
        }


        Exception IFileConversionInfo.Exception
        {
            get
            {
                return m_Exception;
            }
        }
    }
}
