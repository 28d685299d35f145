/*
 * Copies a trend file into a new file whose trends are all marked compressed. Compress opens the
 * source for reading and the destination in temporary-write mode, both built with the source's
 * detected file type. CopyMetaData then copies machine identity and families, and CopyData passes
 * each trend through CopyTrend, which creates the destination trend and fills its parameter tag,
 * descriptor, band properties and values. Any failure deletes the partly written destination and
 * is rethrown as an Astd3DataFileException.
 */
using System;

using Zenledor.Astd3DataFiles;
using Zenledor.DomainObjects;
using Zenledor.AstdFilesCommon;

namespace Zenledor.Astd3DataFiles
{
    //==========================================================================
    //----------------------------------------------------------------
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("0AD2757A-BFF6-4c64-80E0-A159FC41A479")]
    public sealed class TrendFile3Compressor : ITrendFile3Compressor
    {
        //----------------------------------------------------------------
        public void Compress(string srcFileName, string dstFileName)
        {
            // Both start as null so the catch and finally blocks can tell which files were
            // actually created before a failure.
            Astd3TndFile3 srcFile = null;
            Astd3TndFile3 dstFile = null;

            try
            {
                // The detected type is used for both files, so the destination is written in the
                // same format as the source.
                Astd3DataFileTypes dataFileType = new CheckFileType().GetFileType(srcFileName);
                srcFile = new Astd3TndFile3(dataFileType);
                srcFile.Open(srcFileName, Astd3DataFileLib.E_ASTD3_FILE_OPEN_MODE.AE_ASTD3_FILE_OPEN_READ);

                dstFile = new Astd3TndFile3(dataFileType);

                // here we override the default behavior and save file in the old-fashioned 
                // manner, i.e. copying data set for data set and thus saving the data in the 
                // temporary file, because we do know the exact number of records in the file 
                // and we do not need to limit the used memory and open the file for append. 
                // In addition, we don't have to check the file size, because no 
                // data was modified and we know the exact size of all required resources.
                dstFile.Open(dstFileName,
                    Astd3DataFileLib.E_ASTD3_FILE_OPEN_MODE.AE_ASTD3_FILE_OPEN_WRITE_USE_TEMPORARY);

                // Metadata is copied first, before any trend is created in the destination.
                CopyMetaData(srcFile, dstFile);
                CopyData(srcFile, dstFile);
            }
            catch (Exception ex)
            {
                // Only the destination is cleaned up here; the source is closed in finally
                // whatever happens.
                if (dstFile != null)
                {
                    dstFile.Close();
                    // Clearing the reference stops the finally block from closing the destination
                    // a second time.
                    dstFile = null;
                    // Removes the partial output so a failed run leaves no half-written file
                    // behind.
                    System.IO.File.Delete(dstFileName);
                }

                System.Diagnostics.Debug.WriteLine("Astd3Tnd64File ERROR: TrendFile3Compressor.Compress: " + ex.Message);
                // The original exception is kept as the inner exception, so callers see one
                // exception type but lose no detail.
                throw new Astd3DataFileException(ex.Message, ex);
            }
            finally
            {
                if (srcFile != null)
                {
                    srcFile.Close();
                }
                if (dstFile != null)
                {
                    dstFile.Close();
                }
            }
        }

        //----------------------------------------------------------------
        static void CopyMetaData(ITndFile3 srcFile, ITndFile3 dstFile)
        {
            dstFile.SystemID = srcFile.SystemID;
            dstFile.SliceID = srcFile.SliceID;
            dstFile.MachineID = srcFile.MachineID;
            dstFile.MachineUniqueID = srcFile.MachineUniqueID;
            dstFile.MachineName = srcFile.MachineName;
            dstFile.HasRunningState = srcFile.HasRunningState;
            dstFile.MachineState = srcFile.MachineState;

            CopyFamilies(srcFile, dstFile);
        }

        //----------------------------------------------------------------
        static void CopyFamilies(ITndFile3 srcFile, ITndFile3 dstFile)
        {
            // Each source family gets a new destination family carrying the same name, order
            // number and identifier.
            foreach (IFamily3 family in srcFile.Families)
            {
                IFamily3 copyFamily = dstFile.CreateFamily();
                copyFamily.FamilyProperties.Name = family.FamilyProperties.Name;
                copyFamily.FamilyProperties.OrderNumer = family.FamilyProperties.OrderNumer;
                copyFamily.FamilyProperties.Identifier = family.FamilyProperties.Identifier;

                // Sizing the destination member list to the source count lets the loop below copy
                // tag IDs index by index.
                copyFamily.CreateFamilyMembers(family.FamilyMembers.Length);
                for (int i = 0; i < copyFamily.FamilyMembers.Length; ++i)
                {
                    copyFamily.FamilyMembers[i].TagID = family.FamilyMembers[i].TagID;
                }
            }
        }

        //----------------------------------------------------------------
        static void CopyData(ITndFile3 srcFile, ITndFile3 dstFile)
        {
            // Trends are copied in source index order, and each index pairs the parameter tag,
            // descriptor and data of the same trend.
            for (int trendIdx = 0; trendIdx < srcFile.TrendCount; ++trendIdx)
            {
                IParamTag3 srcParamTag = srcFile.ParamTags[trendIdx];
                ITrendDescriptor3 srcTrendDescriptor = srcFile.GetTrendDescriptor(trendIdx);
                ITrendData3 trendData = srcFile.GetTrendData(trendIdx);

                CopyTrend(srcParamTag, srcTrendDescriptor, trendData, dstFile);
            }
        }

        //----------------------------------------------------------------
        static void CopyTrend(IParamTag3 srcParamTag, ITrendDescriptor3 srcTrendDescriptor, ITrendData3 srcTrendData, ITndFile3 dstFile)
        {
            // create trend
            int maxValuesCount = srcTrendDescriptor.MaxValuesCount;
            BandTypes bandType = srcTrendDescriptor.BandType;
            TrendTypes trendType = srcTrendDescriptor.TrendType;
            DataTypes dataType = srcTrendDescriptor.TrendDataType;
            IParamTag3 dstParamTag;
            ITrendDescriptor3 dstTrendDescriptor;
            ITrendData3 dstTrendData;
            // The destination trend is created with the source's value count, band type, trend
            // type and data type. CopyBandProperties and CopyTrendData depend on this, since they
            // cast both descriptors and both data objects the same way.
            dstFile.CreateTrend(maxValuesCount, bandType, trendType, dataType,
                out dstParamTag, out dstTrendDescriptor, out dstTrendData);

            // copy parameter tag
            dstParamTag.Tag64.TagID = srcParamTag.Tag64.TagID;
            dstParamTag.BeginTime = srcParamTag.BeginTime;
            dstParamTag.MinValue = srcParamTag.MinValue;
            dstParamTag.MaxValue = srcParamTag.MaxValue;
            dstParamTag.TimeTag = srcParamTag.TimeTag;

            // copy trend descriptor
            dstTrendDescriptor.OrderNumber = srcTrendDescriptor.OrderNumber;
            // Set to true whatever the source holds; this is what turns the copy into a compressed
            // file.
            dstTrendDescriptor.Compressed = true;
            dstTrendDescriptor.TimeStep = srcTrendDescriptor.TimeStep;
            // The boundaries object is created only when the source has one, so a missing range
            // stays missing in the copy. It must exist before MinFloat and MaxFloat can be
            // assigned.
            if (srcTrendDescriptor.FloatBoundaries != null)
            {
                dstTrendDescriptor.CreateFloatBoundaries();
                dstTrendDescriptor.FloatBoundaries.MinFloat = srcTrendDescriptor.FloatBoundaries.MinFloat;
                dstTrendDescriptor.FloatBoundaries.MaxFloat = srcTrendDescriptor.FloatBoundaries.MaxFloat;
            }
            // Same pattern as the float range: create the destination object first, then copy both
            // limits.
            if (srcTrendDescriptor.IntBoundaries != null)
            {
                dstTrendDescriptor.CreateIntBoundaries();
                dstTrendDescriptor.IntBoundaries.MinInt = srcTrendDescriptor.IntBoundaries.MinInt;
                dstTrendDescriptor.IntBoundaries.MaxInt = srcTrendDescriptor.IntBoundaries.MaxInt;
            }

            dstTrendDescriptor.SignalType = srcTrendDescriptor.SignalType;

            dstTrendDescriptor.PProperties.Name = srcTrendDescriptor.PProperties.Name;
            dstTrendDescriptor.PProperties.ParameterValueType = srcTrendDescriptor.PProperties.ParameterValueType;
            dstTrendDescriptor.PProperties.UnitType = srcTrendDescriptor.PProperties.UnitType;

            dstTrendDescriptor.Description = srcTrendDescriptor.Description;

            // The presence flags are copied along with the levels, so a level the source marks as
            // absent stays absent in the copy.
            dstTrendDescriptor.Region.HaveHighAlarmLevel = srcTrendDescriptor.Region.HaveHighAlarmLevel;
            dstTrendDescriptor.Region.HaveHighWarningLevel = srcTrendDescriptor.Region.HaveHighWarningLevel;
            dstTrendDescriptor.Region.HaveLowAlarmLevel = srcTrendDescriptor.Region.HaveLowAlarmLevel;
            dstTrendDescriptor.Region.HaveLowWarningLevel = srcTrendDescriptor.Region.HaveLowWarningLevel;
            dstTrendDescriptor.Region.HighAlarmLevel = srcTrendDescriptor.Region.HighAlarmLevel;
            dstTrendDescriptor.Region.HighWarningLevel = srcTrendDescriptor.Region.HighWarningLevel;
            dstTrendDescriptor.Region.LowAlarmLevel = srcTrendDescriptor.Region.LowAlarmLevel;
            dstTrendDescriptor.Region.LowWarningLevel = srcTrendDescriptor.Region.LowWarningLevel;

            // copy band properties
            CopyBandProperties(srcTrendDescriptor, dstTrendDescriptor);

            // copy trend data
            CopyTrendData(srcTrendDescriptor, srcTrendData, dstTrendData);
        }

        //----------------------------------------------------------------
        static void CopyBandProperties(ITrendDescriptor3 srcTrendDescriptor, ITrendDescriptor3 dstTrendDescriptor)
        {
            // Band properties are copied only when both descriptors are BandDescriptor3; any other
            // descriptor leaves the trend with no band data copied.
            if (!(srcTrendDescriptor is BandDescriptor3))
            {
                return;
            }

            if (!(dstTrendDescriptor is BandDescriptor3))
            {
                return;
            }

            IBandDescriptor3 srcBandDescriptor
                = (IBandDescriptor3)srcTrendDescriptor;
            IBandDescriptor3 dstBandDescriptor
                = (IBandDescriptor3)dstTrendDescriptor;
            dstBandDescriptor.BProperties.LowBandRange
                = srcBandDescriptor.BProperties.LowBandRange;
            dstBandDescriptor.BProperties.HighBandRange
                = srcBandDescriptor.BProperties.HighBandRange;
            dstBandDescriptor.BProperties.BandType
                = srcBandDescriptor.BProperties.BandType;

            // Both relative band types carry a multiplier, a tacho tag and an optional phase tag.
            // The casts assume the destination descriptor was created with the same band type,
            // which CopyTrend ensures.
            if (srcTrendDescriptor.BandType == BandTypes.BandTypeRelative
                || srcTrendDescriptor.BandType == BandTypes.BandTypeRelativePercent)
            {
                IRelBandDescriptor3 srcRelBandDescriptor = (IRelBandDescriptor3)srcTrendDescriptor;
                IRelBandDescriptor3 dstRelBandDescriptor = (IRelBandDescriptor3)dstTrendDescriptor;

                dstRelBandDescriptor.RBProperties.Multiplier = srcRelBandDescriptor.RBProperties.Multiplier;
                dstRelBandDescriptor.TachoParameterTag.TagID = srcRelBandDescriptor.TachoParameterTag.TagID;

                // The phase tag is optional: the destination creates one only when the source has
                // one, and CreatePhaseTag has to run before its TagID is set.
                if (srcRelBandDescriptor.PhaseTag != null)
                {
                    dstRelBandDescriptor.CreatePhaseTag();
                    dstRelBandDescriptor.PhaseTag.TagID = srcRelBandDescriptor.PhaseTag.TagID;
                }
            }

            // A remainder band carries a list of excluded relative bands. The destination list is
            // first sized to the source count, and each entry is then filled by index.
            if (srcTrendDescriptor.BandType == BandTypes.BandTypeRemainder)
            {
                IRemaiderBandDescriptor3 srcRemainBandDescriptor = (IRemaiderBandDescriptor3)srcTrendDescriptor;
                IRemaiderBandDescriptor3 dstRemainBandDescriptor = (IRemaiderBandDescriptor3)dstTrendDescriptor;

                int bandTagsCount = srcRemainBandDescriptor.ExcludedBands.Length;
                dstRemainBandDescriptor.CreateBandTagsList(bandTagsCount);
                for (int bandTagsIdx = 0; bandTagsIdx < bandTagsCount; ++bandTagsIdx)
                {
                    IRelBandDescriptor3 srcBandTag = srcRemainBandDescriptor.ExcludedBands[bandTagsIdx];
                    IRelBandDescriptor3 dstBandTag = dstRemainBandDescriptor.ExcludedBands[bandTagsIdx];

                    dstBandTag.BProperties.LowBandRange = srcBandTag.BProperties.LowBandRange;
                    dstBandTag.BProperties.HighBandRange = srcBandTag.BProperties.HighBandRange;
                    dstBandTag.RBProperties.Multiplier = srcBandTag.RBProperties.Multiplier;
                    // For excluded bands the band type comes from RBProperties, while the outer
                    // descriptor above copies it from BProperties.
                    dstBandTag.RBProperties.BandType = srcBandTag.RBProperties.BandType;
                    dstBandTag.TachoParameterTag.TagID = srcBandTag.TachoParameterTag.TagID;

                    if (srcBandTag.PhaseTag != null)
                    {
                        dstBandTag.CreatePhaseTag();
                        dstBandTag.PhaseTag.TagID = srcBandTag.PhaseTag.TagID;
                    }
                }
            }
        }

        //----------------------------------------------------------------
        static void CopyTrendData(ITrendDescriptor3 srcTrendDescriptor, ITrendData3 srcTrendData, ITrendData3 dstTrendData)
        {
            // Both data objects are cast to TrendData3 because the value, validity and state
            // accessors used below belong to that class. Data of any other type raises
            // InvalidCastException, which Compress turns into an Astd3DataFileException.
            TrendData3 srcData = (TrendData3)srcTrendData;
            TrendData3 dstData = (TrendData3)dstTrendData;

            // DataTypeInteger and DataTypeBoolean share the int path. Any other data type throws
            // NotSupportedException, which Compress wraps, and the partial output is then deleted.
            switch (srcTrendDescriptor.TrendDataType)
            {
                case DataTypes.DataTypeByte:
                    {
                        byte[] valuesArray = srcData.GetByteValues();
                        dstTrendData.SetValues(valuesArray);
                        break;
                    }
                case DataTypes.DataTypeSByte:
                    {
                        sbyte[] valuesArray = srcData.GetSByteValues();
                        dstTrendData.SetValues(valuesArray);
                        break;
                    }
                case DataTypes.DataTypeInteger16:
                    {
                        short[] valuesArray = srcData.GetInt16Values();
                        dstTrendData.SetValues(valuesArray);
                        break;
                    }
                case DataTypes.DataTypeInteger:
                case DataTypes.DataTypeBoolean:
                    {
                        int[] valuesArray = srcData.GetInt32Values();
                        dstTrendData.SetValues(valuesArray);
                        break;
                    }
                case DataTypes.DataTypeUnsignedInteger:
                    {
                        uint[] valuesArray = srcData.GetUInt32Values();
                        dstTrendData.SetValues(valuesArray);
                        break;
                    }
                case DataTypes.DataTypeUnsignedInteger16:
                    {
                        ushort[] valuesArray = srcData.GetUInt16Values();
                        dstTrendData.SetValues(valuesArray);
                        break;
                    }
                case DataTypes.DataTypeFloat:
                    {
                        float[] valuesArray = srcData.GetFloatValues();
                        dstTrendData.SetValues(valuesArray);
                        break;
                    }
                case DataTypes.DataTypeFileTime:
                    {
                        // File-time values are carried as long values and written back unchanged.
                        long[] valuesArray = srcData.GetDateTimeValues();
                        dstTrendData.SetValues(valuesArray);
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException("Unsupported trend data type");
                    }
            }

            // Validities and states are copied only when the source has them, so the destination
            // gets neither array otherwise.
            if (srcTrendData.HaveValidities)
            {
                sbyte[] validitiesArray = srcData.GetValidities();
                dstData.SetValidities(validitiesArray);
            }
            if (srcTrendData.HaveStates)
            {
                sbyte[] statesArray = srcData.GetStates();
                dstData.SetStates(statesArray);
            }

            // Set after the values, validities and states are in place, together with the
            // descriptor's Compressed flag set in CopyTrend.
            dstData.UseDataCompression = true;
        }
    }
}
