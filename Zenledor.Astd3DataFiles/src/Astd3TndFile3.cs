/*
 * Reads and writes trend and black-box data files: a metadata block holds the slice and machine
 * description, the file time range, a table of per-trend tags with file offsets, and family lists,
 * while each trend's descriptor and values go into the file body. During creation CreateTrend
 * keeps the newest trend pending in m_CurrentTrendDescriptor and m_CurrentTrendData.
 * WriteLastTrendData appends that trend to the body and records its offsets in its tag before any
 * other trend is touched or the file is closed. When reading, GetTrendDescriptor and GetTrendData
 * seek those offsets and keep one parsed trend cached by index. OnAfterOpen parses the metadata
 * and sets whether descriptions may change, and OnBeforeClose writes the metadata and header back.
 */
namespace Zenledor.Astd3DataFiles
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Resources;
	using System.Reflection;

	using Zenledor.DomainObjects;
	using Zenledor.AstdFilesCommon;

	using Astd3DataFileLib;
	

	/// <summary>
	/// Only one trend is held in the fields at a time, so the cached descriptor and data are
	/// replaced by the next Create or Get call for another index.
	/// </summary>
	public class Astd3TndFile3 : Astd3DataFilesBase, ITndFile3Ex
	{
		#region Metadata

		/// <summary>
		/// Byte tags that open each record of the metadata block; ReadMetaData sizes its repeat
		/// check as the largest value plus one, which is 9 bits with TimeStep at 8, and accepts
		/// each tag at most once.
		/// </summary>
		private enum MetaDataType : byte
		{
			/// <summary>
			/// Written last by WriteMetaData; reading it ends the ReadMetaData loop.
			/// </summary>
			EndOfMetaData=0,
			SliceID=1,
			MachineDescriptor=2,
			TimeLimits=3,
			TrendDescriptors=4,
			FamilyDescriptors=5,
			HasRunningState = 6,
			MachineState = 7,
			TimeStep = 8
		}
		
		#endregion

		#region fields
		/// <summary>
		/// Passed to the base constructor as the format version.
		/// </summary>
		private const int CURRENT_VERSION = 1;
		public const sbyte NO_TREND_IN_FILE=-1;
		

		/// <summary>
		/// Type signature chosen in the constructor from the requested file type and written into
		/// the header on close.
		/// </summary>
		private readonly byte[]	m_DataType;

		/// <summary>
		/// MaxValue and MinValue mean no trend has been flushed yet, so the first flushed trend
		/// replaces both in WriteLastTrendData; OnBeforeClose substitutes the current time if they
		/// are still there.
		/// </summary>
		private DateTime m_BeginTime=DateTime.MaxValue;
		private DateTime m_EndTime=DateTime.MinValue;
		/// <summary>
		/// Smallest step, in ticks, among trends that span the whole file range when flushed; 0
		/// means unset and becomes one second on close.
		/// </summary>
		private long	 m_TimeStep=0;
		
		/// <summary>
		/// Holds either the pending trend from CreateTrend or the last trend loaded by index; the
		/// indices below say which trend is loaded, with -1 meaning none or a pending new trend.
		/// </summary>
		private TrendDescriptor3 m_CurrentTrendDescriptor;
		private TrendData3 m_CurrentTrendData;

		private int m_CurrentTrendDescriptorIndex=-1;
		private int m_CurrentTrendDataIndex=-1;

		/// <summary>
		/// True between CreateTrend and the WriteLastTrendData call that appends that trend to the
		/// file.
		/// </summary>
		private bool m_TrendCreated=false;
		/// <summary>
		/// Set by SetModifyFags and pushed from there to every tag, family and loaded trend object.
		/// </summary>
		private bool m_CanModify=true;

		private List<IParamTag3> m_ParamTags;
		private List<IFamily3>	m_Families;

		private Guid			m_SliceID=Guid.Empty;
		private uint			m_MachineID;
		private Guid			m_MachineUniqueID=Guid.Empty;
		private string			m_MachineName=String.Empty;
		private bool			m_HasRunningState;
		private MachineStateTypes m_MachineState;
		 
		#endregion

		#region constructors

		/// <summary>
		/// Only the 64-bit trend and black-box types are accepted, and any other type throws.
		/// CleanVariables runs first so the lists exist even before a file is opened.
		/// </summary>
		public Astd3TndFile3( Astd3DataFileTypes type ) : base( CURRENT_VERSION, type )
		{
			CleanVariables();
			switch( type )
			{
				case Astd3DataFileTypes.Astd3DataFileTypeTrend64:
					m_DataType=CheckFileTypeBase.Trend3;
					break;
				case Astd3DataFileTypes.Astd3DataFileTypeBlackBox64:
					m_DataType=CheckFileTypeBase.BlackBox3;
					break;
				default:
					throw new ArgumentException( String.Format(  "Class 'Astd3TndFile3' does not support the file type {0}" ,type.ToString() ) );
			}
		}

		#endregion
		#region Properties
		public Guid SliceID
		{
			get
			{
				return m_SliceID;
			}
			// The setter throws NotSupportedException through CheckModify when modification is
			// forbidden; the same guard covers the three machine properties below.
			set
			{ 
				CheckModify();
				m_SliceID=value;
			}
		}

		public uint MachineID
		{
			get
			{
				return m_MachineID;
			}
			set
			{
				CheckModify();
				m_MachineID=value;
			}
		}

		public Guid MachineUniqueID
		{
			get
			{
				return m_MachineUniqueID;
			}
			set
			{
				CheckModify();
				m_MachineUniqueID=value;
			}
		}

		public string MachineName
		{
			get
			{
				return m_MachineName;
			}
			set
			{
				CheckModify();
				m_MachineName=value;
			}
		}

		public bool HasRunningState 
		{
			get
			{
				return m_HasRunningState;
			}
			// Unlike the identity properties, this one and MachineState skip CheckModify and can
			// be set in any mode.
			set
			{
				m_HasRunningState=value;
			}
		}

		public MachineStateTypes MachineState 
		{
			get
			{			
				return m_MachineState;
			}
			set
			{			
				m_MachineState=value;
			}
		}
		public DateTime BeginTime 
		{
			get	{return m_BeginTime; }
		}
		public DateTime EndTime
		{
			get	{return m_EndTime; }
		}
		public Int64 TimeStep
		{
			get	{return m_TimeStep; }
		}
		/// <summary>
		/// The count includes a trend that has been created but not yet flushed.
		/// </summary>
		public int TrendCount
		{
			get {return m_ParamTags.Count; }
		}
		public IList<IParamTag3> ParamTags
		{
			get {return m_ParamTags; }
		}
		public IList<IFamily3> Families
		{
			get {return m_Families; }
		}
		#endregion

		#region internal functions

		/// <summary>
		/// Получить параметр по индексу
		/// </summary>
		/// <param name="index">индекс</param>
		/// <param name="paramTag">Описатель параметра</param>
		public void GetParamTag( int index, out IParamTag3 paramTag )
		{
			paramTag=m_ParamTags[ index ];
		}
		/// <summary>
		/// Получить семейство по индексу
		/// </summary>
		/// <param name="index">индекс</param>
		/// <param name="family">Описатель семейства</param>
		public void GetFamily( int index, out IFamily3 family )
		{
			family=m_Families[ index ];
		}


		#endregion

		#region ITrendFile3 Members

		/// <summary>
		/// Flushes the previous pending trend first, then picks the descriptor class by band type;
		/// relative and relative-percent share one class that receives the band type. The new tag
		/// is appended, so its index is TrendCount-1 and its OrderNumber is 1-based: the third
		/// trend gets index 2 and OrderNumber 3. Nothing is written until the next CreateTrend, a
		/// Get call or close.
		/// </summary>
		public void CreateTrend( int valuesCount, BandTypes bandType, TrendTypes trendType , DataTypes TrendDataType, 
			out IParamTag3 paramTag , out ITrendDescriptor3 trendDescriptor, out ITrendData3 trendData )
		{
			CheckModify();
			WriteLastTrendData();

			paramTag=new ParamTag3();
			switch( bandType )
			{
				case BandTypes.BandTypeUndefined:
					m_CurrentTrendDescriptor=new TrendDescriptor3( valuesCount, trendType, TrendDataType );
					break;	
				case BandTypes.BandTypeAbsolute:
					m_CurrentTrendDescriptor=new BandDescriptor3( valuesCount, trendType, TrendDataType);
					break;
				case BandTypes.BandTypeRelative:
				case BandTypes.BandTypeRelativePercent:
					m_CurrentTrendDescriptor=new RelBandDescriptor3( valuesCount, trendType, TrendDataType, bandType );
					break;
				case BandTypes.BandTypeRemainder:
					m_CurrentTrendDescriptor=new RemaiderBandDescriptor3( valuesCount, trendType, TrendDataType );
					break;
				default :
					throw new ArgumentException( "Unsupported band type" );
			}
			m_ParamTags.Add( paramTag );
			trendDescriptor=m_CurrentTrendDescriptor;
			trendDescriptor.OrderNumber=m_ParamTags.Count;
			m_CurrentTrendData=new TrendData3( m_File, (ParamTag3)paramTag, trendDescriptor );
			trendData=m_CurrentTrendData;
			m_TrendCreated=true;
			// Clearing both cache indices makes the next GetTrendDescriptor or GetTrendData miss,
			// so it flushes this pending trend before reading anything.
			m_CurrentTrendDescriptorIndex=-1;
			m_CurrentTrendDataIndex=-1;
		}

		/// <summary>
		/// Returns the cached descriptor when the index matches. Otherwise it flushes any pending
		/// trend and reads the bytes between the tag's descriptor offset and its data offset, which
		/// is exactly the descriptor block that WriteLastTrendData wrote before the values.
		/// </summary>
		public ITrendDescriptor3 GetTrendDescriptor( int trendIndex )
		{
			if( trendIndex!=m_CurrentTrendDescriptorIndex || m_CurrentTrendDescriptor==null  )
			{
				byte[] descrData;
				WriteLastTrendData();
				ParamTag3 pd=(ParamTag3)m_ParamTags[trendIndex];
				m_File.CurrentDataPosition=(UInt32)pd.ParamDescriptorOffset;
				m_File.ReadData( (UInt32)(pd.DataOffset-pd.ParamDescriptorOffset),out descrData );
				Astd3MemoryStream descrStream=new Astd3MemoryStream( descrData, CodePage );
				m_CurrentTrendDescriptor=TrendDescriptor3.ReadFromStream( descrStream, pd );
				m_CurrentTrendDescriptor.SetModifyFags( m_CanModify );
				m_CurrentTrendDescriptorIndex=trendIndex;
			}
			return m_CurrentTrendDescriptor; 
		}

		/// <summary>
		/// Caches the whole trend by index. In read mode the data block is a 4-byte length followed
		/// by that many bytes. In create mode the object is built without reading. In quick-read
		/// mode a new object is built on every call, because the index is not cached and
		/// SetModifyFags is not applied.
		/// </summary>
		public ITrendData3 GetTrendData( int trendIndex )
		{
			if( trendIndex!=m_CurrentTrendDataIndex || m_CurrentTrendData==null  )
			{
				WriteLastTrendData();
				ITrendDescriptor3 trendDescriptor3=GetTrendDescriptor( trendIndex );
				ParamTag3 pd=(ParamTag3)m_ParamTags[trendIndex];
				switch( m_OpenMode )
				{
					case E_ASTD3_FILE_OPEN_MODE.omRead:
						byte[] buf;
						m_File.CurrentDataPosition=(UInt32)pd.DataOffset;
						m_File.ReadData( (UInt32)4 , out buf );
						// BitConverter decodes the length prefix in the machine's byte order.
						UInt32 dataSize=BitConverter.ToUInt32( buf, 0 );
				
						m_File.ReadData( dataSize , out buf );
						Astd3MemoryStream dataStream=new Astd3MemoryStream( buf, CodePage );
						m_CurrentTrendData=new TrendData3( m_File, pd, trendDescriptor3 );
						m_CurrentTrendData.ReadFromStream( dataStream );
						m_CurrentTrendData.SetModifyFags( m_CanModify );
						m_CurrentTrendDataIndex=trendIndex;
						break;
					case E_ASTD3_FILE_OPEN_MODE.omCreate:
						m_CurrentTrendData=new TrendData3( trendDescriptor3, pd, m_File );
						m_CurrentTrendData.SetModifyFags( m_CanModify );
						m_CurrentTrendDataIndex=trendIndex;
						break;
					case E_ASTD3_FILE_OPEN_MODE.omReadQuickly:
						m_CurrentTrendData=new TrendData3( trendDescriptor3, pd, m_File );
						break;
				 }
			}
			return m_CurrentTrendData;
		}

		/// <summary>
		/// Reads only a slice of values straight from the file, and only in read mode. startIndex
		/// must not exceed endIndex, and endIndex may equal WriteValuesCount but not exceed it. The
		/// result replaces the cached data object, but the cache index becomes -1, so a later
		/// whole-trend GetTrendData reloads instead of returning this slice.
		/// </summary>
		public ITrendData3 GetTrendData( int trendIndex, uint startIndex, uint endIndex )
		{
			if( m_OpenMode !=E_ASTD3_FILE_OPEN_MODE.omRead )
			{
				throw new NotSupportedException( "m_OpenMode != E_ASTD3_FILE_OPEN_MODE.omRead" );
			}
			if( startIndex>endIndex )
			{
				throw new ArgumentException( "startIndex > endIndex" );
			}
			WriteLastTrendData();
			ITrendDescriptor3 trendDescriptor3=GetTrendDescriptor( trendIndex );
			ParamTag3 pd=(ParamTag3)m_ParamTags[trendIndex];

			if( (UInt32)endIndex>trendDescriptor3.WriteValuesCount )
			{
				throw new ArgumentOutOfRangeException( "endIndex > trendDescriptor3.WriteValuesCount" );
			}			
			m_CurrentTrendData=new TrendData3(  m_File, pd, trendDescriptor3 );
			m_CurrentTrendData.ReadUncompressedDataFromFile( startIndex, endIndex );
			m_CurrentTrendDataIndex=-1;
			m_CurrentTrendData.SetModifyFags( m_CanModify );
			return m_CurrentTrendData;
		}

		/// <summary>
		/// Reads from startIndex to the end of the written values, with the same checks and
		/// read-mode restriction as the three-argument overload.
		/// </summary>
		public ITrendData3 GetTrendData( int trendIndex, uint startIndex )
		{
			WriteLastTrendData();
			ITrendDescriptor3 trendDescriptor3=GetTrendDescriptor( trendIndex );
			return GetTrendData( trendIndex, startIndex, (uint)trendDescriptor3.WriteValuesCount );
		}


		/// <summary>
		/// Requests the range from WriteValuesCount-1 to WriteValuesCount, so 100 written values
		/// give 99 and 100; a trend with no written values returns null.
		/// </summary>
		public ITrendData3 GetLastTrendData( int trendIndex )
		{
			WriteLastTrendData();
			ITrendDescriptor3 trendDescriptor3=GetTrendDescriptor( trendIndex );
			if( trendDescriptor3.WriteValuesCount>0 )
			{
				return GetTrendData( trendIndex, (UInt32)trendDescriptor3.WriteValuesCount-1, (UInt32)trendDescriptor3.WriteValuesCount );
			}
			return null;
		}

		/// <summary>
		/// Linear search that returns the first tag whose Tag64 ID matches, or -1 when none does.
		/// </summary>
		public int GetIndexByTag( Int64 tagID )
		{
			int index=-1;
			for( int i=0;i<m_ParamTags.Count;i++ )
			{
				if( m_ParamTags[i].Tag64.TagID==tagID )
				{
					index=i;
					break;
				}
			}
			return index;
		}

		#endregion

		#region ITndFile3 Members

		/// <summary>
		/// Not guarded by CheckModify, so families can be added in any mode; in read mode they are
		/// never saved because OnBeforeClose returns early.
		/// </summary>
		public IFamily3 CreateFamily()
		{
			IFamily3 ret=new Family3();
			m_Families.Add( ret );
			return ret;
		}
        #region Astd3DataFileBase Members
        /// <summary>
        /// Clears state left from a previous file so the metadata of two files never mixes.
        /// </summary>
        protected override void OnBeforeOpen( E_ASTD3_FILE_OPEN_MODE mode )
		{
			CleanVariables();
		}
		/// <summary>
		/// Create mode allows modification. Read mode parses the metadata and then forbids it.
		/// Quick-read parses the metadata but keeps modification allowed. Any failure clears state,
		/// forbids modification, closes the underlying file and rethrows, and base.OnAfterOpen runs
		/// only after success.
		/// </summary>
		protected override void OnAfterOpen( E_ASTD3_FILE_OPEN_MODE mode )
		{
			try
			{
				switch( mode )
				{
					case E_ASTD3_FILE_OPEN_MODE.omCreate :
						SetModifyFags( true );
						break;
					case E_ASTD3_FILE_OPEN_MODE.omRead :
						// Either 64-bit type passes this check, but ReadMetaData then requires an
						// exact match with this object's own file type.
						Astd3DataFileTypes type=CheckFileTypeBase.GetFileType( m_File.Header.DataType );
						if( !( type==Astd3DataFileTypes.Astd3DataFileTypeTrend64 || type== Astd3DataFileTypes.Astd3DataFileTypeBlackBox64 ) )
							throw new Astd3DataFileException( ResourceLoaderStr.GetString( "InvalidFormat" ) );

						Astd3MemoryStream metaMemoryStram=new Astd3MemoryStream( m_File.MetaData, CodePage );
						ReadMetaData( metaMemoryStram );
						SetModifyFags( false );
						break;
					case E_ASTD3_FILE_OPEN_MODE.omReadQuickly:
						type=CheckFileTypeBase.GetFileType( m_File.Header.DataType );
						if( !( type==Astd3DataFileTypes.Astd3DataFileTypeTrend64 || type== Astd3DataFileTypes.Astd3DataFileTypeBlackBox64 ) )
							throw new Astd3DataFileException( ResourceLoaderStr.GetString( "InvalidFormat" ) );
		
						metaMemoryStram=new Astd3MemoryStream( m_File.MetaData, CodePage );
						ReadMetaData( metaMemoryStram );
						SetModifyFags( true );
						break;
				}
            }
            catch   ( Exception )
            {
				CleanVariables();
				SetModifyFags( false );
				m_File.Close();
				throw;
			}
			base.OnAfterOpen( mode );
		}
		
		/// <summary>
		/// Read mode writes nothing. Create and quick-read modes flush the pending trend, then
		/// store the metadata and a new header that carries the code page and the data-type
		/// signature.
		/// </summary>
		protected override void OnBeforeClose()
		{
			if( m_OpenMode==E_ASTD3_FILE_OPEN_MODE.omRead )
				return;

			WriteLastTrendData();
			Astd3MemoryStream metaStram=new Astd3MemoryStream(  CodePage );
			
			//м.б. не было созданных трендов
			if( m_BeginTime==DateTime.MaxValue )
			{
				m_BeginTime=DateTime.Now;
			}
			if( m_EndTime==DateTime.MinValue )
			{
				m_EndTime=DateTime.Now;
			}
			// Defaults the step to one second, which is 10,000,000 ticks, when no flushed trend
			// set it.
			if( m_TimeStep<=0 ) m_TimeStep=TimeSpan.FromSeconds( 1 ).Ticks;
			WriteMetaData( metaStram );
			m_File.MetaData=metaStram.ToArray();

			ASTD3_FILE_HEADER header=new ASTD3_FILE_HEADER();
			header.CodePage		= CodePage;
			header.DataType		= m_DataType;
			m_File.Header		= header;
		}
		protected override void OnAfterClose()
		{
			CleanVariables();
		}
		#endregion
		#endregion

		#region utilities functions

		/// <summary>
		/// Resets every description field to its empty state and replaces both lists; m_CanModify
		/// and m_TrendCreated keep their values.
		/// </summary>
		protected void  CleanVariables()
		{
			m_BeginTime=DateTime.MaxValue;
			m_EndTime=DateTime.MinValue;
			m_TimeStep=0;
			m_ParamTags= new List<IParamTag3>();
			m_Families= new List<IFamily3>();

			m_CurrentTrendDescriptor=null;
			m_CurrentTrendData=null;

			m_CurrentTrendDescriptorIndex=-1;
			m_CurrentTrendDataIndex=-1;

			m_SliceID=Guid.Empty;
			m_MachineID=0;
			m_MachineUniqueID=Guid.Empty;
			m_MachineState=(MachineStateTypes)(-1);
			m_MachineName=String.Empty;
			m_HasRunningState=false;

		}
		
		/// <summary>
		/// Propagates the flag to all tags, families and the loaded trend. The loops cast each
		/// element to ParamTag3 and Family3, so the lists must hold only those classes.
		/// </summary>
		protected void SetModifyFags( bool canModify )
		{
			m_CanModify=canModify;
			foreach( ParamTag3 pd in m_ParamTags )
			{
				pd.SetModifyFags( m_CanModify );			
			}
			foreach( Family3 fd in m_Families )
			{
				fd.SetModifyFags( m_CanModify );			
			}
			if( m_CurrentTrendDescriptor!=null )
			{
				m_CurrentTrendDescriptor.SetModifyFags( m_CanModify );
			}
			if( m_CurrentTrendData!=null )
			{
				m_CurrentTrendData.SetModifyFags( canModify );
			}
		}
		
        private bool CheckFileFormat()
		{
			return CheckFileTypeBase.GetFileType( m_File.Header.DataType ) == m_FileType;
		}

		/// <summary>
		/// Guards every description change and throws NotSupportedException when modification is
		/// forbidden.
		/// </summary>
		private void CheckModify()
		{
			if( !m_CanModify ) 
				throw new System.NotSupportedException( "File description not allowed for modification" );
		}
		
		/// <summary>
		/// Appends the pending trend to the file body and records where it went. The tag is taken
		/// from the end of the list, which works because CreateTrend is the only method here that
		/// adds tags while a trend is pending.
		/// </summary>
		private void WriteLastTrendData()
		{
			if( !m_TrendCreated ){ return ; }
			ParamTag3 pd=(ParamTag3)m_ParamTags[ m_ParamTags.Count-1 ] ;
			pd.CalcCRC32( m_CurrentTrendDescriptor  );
			pd.CalcEndTime( m_CurrentTrendDescriptor.MaxValuesCount, m_CurrentTrendDescriptor.TimeStep );
			Astd3Stream stream=new Astd3FileStream( m_File, CodePage );

			// Widens the file time range to cover this trend.
			if( m_BeginTime>pd.BeginTime  )
			{
				m_BeginTime=pd.BeginTime;
			}
			if( m_EndTime<pd.EndTime )
			{
				m_EndTime=pd.EndTime;
			}
			// The step changes only when this trend spans the whole range after widening, and the
			// smallest such step is kept. For example, a first trend 10:00–11:00 at 2 s sets 2 s;
			// a second trend 09:00–11:00 at 5 s spans the new range, but 5 s is larger, so 2 s
			// stays.
			if( m_BeginTime==pd.BeginTime && m_EndTime == pd.EndTime )
			{
				if( m_TimeStep<=0 || m_TimeStep>m_CurrentTrendDescriptor.TimeStep ) m_TimeStep=m_CurrentTrendDescriptor.TimeStep;
			}
			// The descriptor offset is taken before the descriptor is written and the data offset
			// after it, so their difference is the descriptor size that GetTrendDescriptor reads
			// back.
			pd.ParamDescriptorOffset=m_File.CurrentDataPosition;
			m_CurrentTrendDescriptor.WriteToStream( stream );
			pd.DataOffset=m_File.CurrentDataPosition;
			m_CurrentTrendData.WriteToStream( stream );
			
			//необходимо для освобождения ссылок на файл
			m_CurrentTrendDescriptor		= null;
			m_CurrentTrendData				= null;
			m_TrendCreated					= false;

		}

		/// <summary>
		/// Writes each record as its MetaDataType byte followed by its fields and ends with
		/// EndOfMetaData; ReadMetaData accepts the records in any order. Times are relabelled as
		/// UTC without conversion before ToFileTimeUtc, and the reader relabels them as Local, so
		/// the stored clock value round-trips unchanged while its kind changes.
		/// </summary>
		internal void WriteMetaData( Astd3Stream stream )
		{
			stream.Write( (Byte)MetaDataType.SliceID );
			stream.Write( m_SliceID );
			stream.Write( (Byte)MetaDataType.MachineDescriptor );
			stream.Write( m_MachineID );
			stream.Write( m_MachineUniqueID );
			stream.WriteStr( m_MachineName );

			stream.Write( (Byte)MetaDataType.TimeLimits );
			m_BeginTime=DateTime.SpecifyKind( m_BeginTime, DateTimeKind.Utc);
			stream.Write( m_BeginTime.ToFileTimeUtc() );
			m_EndTime=DateTime.SpecifyKind( m_EndTime, DateTimeKind.Utc );
			stream.Write( m_EndTime.ToFileTimeUtc() );
			
			stream.Write( (Byte)MetaDataType.TrendDescriptors );
			
			// The tag count comes before the tags so the reader knows how many fixed-layout
			// entries follow.
			stream.Write( (UInt32)( m_ParamTags.Count ) );
			foreach( ParamTag3 td in m_ParamTags )
			{
				WriteParamDescriptor( stream, td  );
			}
			stream.Write( (Byte)MetaDataType.FamilyDescriptors );
			stream.Write( (UInt32)( m_Families.Count ) );
			foreach( IFamily3 fd in m_Families )
			{
				WriteFamilyDescriptor( stream, fd  );
			}
			
			stream.Write( (Byte)MetaDataType.HasRunningState );
			stream.Write( Convert.ToByte( m_HasRunningState ) );

			stream.Write( (Byte)MetaDataType.MachineState );
			stream.Write( (Int32)m_MachineState );

			stream.Write( (Byte)MetaDataType.TimeStep );
			stream.Write( m_TimeStep );
			stream.Write( (Byte)MetaDataType.EndOfMetaData );
		}

		/// <summary>
		/// Field order and widths must match ReadParamDescriptor exactly: tag ID, CRC32, begin and
		/// end file times, both offsets, minimum, maximum, time-tag ID.
		/// </summary>
		internal void WriteParamDescriptor( Astd3Stream stream, ParamTag3 paramDescriptor )
		{
			paramDescriptor.BeginTime=DateTime.SpecifyKind( paramDescriptor.BeginTime, DateTimeKind.Utc );
			paramDescriptor.EndTime=DateTime.SpecifyKind( paramDescriptor.EndTime, DateTimeKind.Utc );
			stream.Write( paramDescriptor.Tag64.TagID );
			stream.Write( paramDescriptor.CRC32 );
			stream.Write( paramDescriptor.BeginTime.ToFileTimeUtc()  );
			stream.Write( paramDescriptor.EndTime.ToFileTimeUtc() );
			stream.Write( paramDescriptor.ParamDescriptorOffset  );
			stream.Write( paramDescriptor.DataOffset  );
			stream.Write( paramDescriptor.MinValue );
			stream.Write( paramDescriptor.MaxValue );
			stream.Write( paramDescriptor.TimeTag.TagID );
		}

		/// <summary>
		/// The member count is written as UInt16, the same width ReadFamilyDescriptor reads.
		/// </summary>
		internal void WriteFamilyDescriptor( Astd3Stream stream, IFamily3 familyDescriptor )
		{
			stream.WriteStr( familyDescriptor.FamilyProperties.Name );
			stream.Write( familyDescriptor.FamilyProperties.OrderNumer );
			stream.Write( familyDescriptor.FamilyProperties.Identifier );
			stream.Write( (UInt16)( familyDescriptor.FamilyMembers.Length ) );
			foreach( Tag1 tag in familyDescriptor.FamilyMembers )
			{
				stream.Write( tag.TagID );

			}
		}

		/// <summary>
		/// Rejects a header whose type differs from this object's type, then reads tagged records
		/// until EndOfMetaData. An undefined tag byte or a repeated tag throws, and records that
		/// never appear keep the values set by CleanVariables.
		/// </summary>
		internal void ReadMetaData( Astd3Stream stream )
		{
			if( !CheckFileFormat() ) throw new Astd3DataFileException( ResourceLoaderStr.GetString( "InvalidFormat" ) );

			// Enum values come back sorted by value, so the last is the largest (TimeStep at 8),
			// giving a 9-bit set indexed directly by the tag byte.
			BitArray replay=new	BitArray( ( (byte[])Enum.GetValues( typeof( MetaDataType ) ) )[( (byte[])Enum.GetValues( typeof( MetaDataType ) ) ) .Length-1 ]+1, false );

			while( true )
			{
				byte type=stream.ReadByte();
				if( !Enum.IsDefined( typeof( MetaDataType ) , type ) ) 
					throw new Astd3DataFileException( ResourceLoaderStr.GetString( "InvalidMetaDataItem" ) );
				if( replay[type] ) 
					throw new Astd3DataFileException( ResourceLoaderStr.GetString( "MetaDataItemRepeated" ) );
				replay[ type ]=true;

				switch( (MetaDataType)type )
				{
					case MetaDataType.SliceID:
						m_SliceID=stream.ReadGuid();
						break;
					case MetaDataType.MachineDescriptor:
						m_MachineID=stream.ReadUInt32();
						m_MachineUniqueID=stream.ReadGuid();
						m_MachineName=stream.ReadStr();
						break;
					case MetaDataType.TimeLimits :
						m_BeginTime=DateTime.FromFileTimeUtc( stream.ReadInt64() );
						m_BeginTime=DateTime.SpecifyKind( m_BeginTime, DateTimeKind.Local);
						m_EndTime=DateTime.FromFileTimeUtc( stream.ReadInt64() );
						m_EndTime=DateTime.SpecifyKind( m_EndTime , DateTimeKind.Local);
						break;
					case MetaDataType.TrendDescriptors:
						UInt32 tagCount=stream.ReadUInt32();
						
						// The list is replaced, not appended to, so it holds only the tags from
						// this file.
						m_ParamTags=new List<IParamTag3>();
						for( int i=0;i<tagCount;i++ )
						{
							ParamTag3 pd;
							ReadParamDescriptor( stream, out pd );
							m_ParamTags.Add( pd );
						}
						break;
					case MetaDataType.FamilyDescriptors :
						UInt32 familyCount=stream.ReadUInt32();
						m_Families=new List<IFamily3>();
						for( int i=0;i<familyCount;i++ )
						{
							IFamily3 fd;
							ReadFamilyDescriptor( stream, out fd );
							m_Families.Add( fd );
						}
						break;
					case MetaDataType.HasRunningState :
						m_HasRunningState=Convert.ToBoolean( stream.ReadByte() );
						break;
					case MetaDataType.MachineState :
						// The machine state must be a defined MachineStateTypes value, or opening
						// fails.
						int tmp=stream.ReadInt32();
						if( !Enum.IsDefined( typeof( MachineStateTypes ), tmp ) ) 
							throw new Astd3DataFileException( ResourceLoaderStr.GetString( "InvalidMachineState" ) );
						m_MachineState= (MachineStateTypes)tmp;
						break;
					case MetaDataType.TimeStep :
						m_TimeStep=stream.ReadInt64();
						break;
					case MetaDataType.EndOfMetaData:
						return;
				}
			}
		}

		/// <summary>
		/// Builds a new tag from the fixed layout written by WriteParamDescriptor; times come back
		/// with Local kind and the stored clock value.
		/// </summary>
		internal void ReadParamDescriptor( Astd3Stream stream, out ParamTag3 paramDescriptor )
		{
			paramDescriptor=new ParamTag3();
			paramDescriptor.Tag64.TagID				= stream.ReadInt64();
			paramDescriptor.CRC32					= stream.ReadUInt32();
			paramDescriptor.BeginTime				= DateTime.FromFileTimeUtc( stream.ReadInt64() );
			paramDescriptor.BeginTime				= DateTime.SpecifyKind( paramDescriptor.BeginTime, DateTimeKind.Local);
			paramDescriptor.EndTime					= DateTime.FromFileTimeUtc( stream.ReadInt64() );
			paramDescriptor.EndTime					= DateTime.SpecifyKind( paramDescriptor.EndTime, DateTimeKind.Local );
			paramDescriptor.ParamDescriptorOffset	= stream.ReadUInt64();
			paramDescriptor.DataOffset				= stream.ReadUInt64();
			paramDescriptor.MinValue				= stream.ReadDouble();
			paramDescriptor.MaxValue				= stream.ReadDouble();
			paramDescriptor.TimeTag.TagID			= stream.ReadInt64();
		}

		/// <summary>
		/// Reads the name, order number, identifier and a 16-bit member count, then sizes the
		/// member array with CreateFamilyMembers before filling in each tag ID.
		/// </summary>
		internal void ReadFamilyDescriptor( Astd3Stream stream, out IFamily3 familyDescriptor )
		{
			familyDescriptor=new Family3();
			familyDescriptor.FamilyProperties.Name=stream.ReadStr();
			familyDescriptor.FamilyProperties.OrderNumer = stream.ReadInt32();
			familyDescriptor.FamilyProperties.Identifier = stream.ReadGuid();

			UInt16 membersCount=stream.ReadUInt16();
			familyDescriptor.CreateFamilyMembers( membersCount );
			
			for( int i=0;i<membersCount;i++ )
			{
				familyDescriptor.FamilyMembers[i].TagID = stream.ReadInt64();
			}
		}

        #endregion

		/// <summary>
		/// Gives the base the signature chosen in the constructor.
		/// </summary>
		protected override byte[] Astd3DataFileType 
		{	
			get
			{				
				return m_DataType; 
			} 
		}

        #region filesCommon
        /// <summary>
        /// These explicit interface members forward to the base file implementation.
        /// </summary>
        ASTD3_SYSTEM_ID ITndFile3.SystemID 
        { 
            get => base.SystemID; 
            set => base.SystemID=value; 
        }
        void ITndFile3.Close()
        {
            base.Close();
        }
        void ITndFile3.Open( string fileName, E_ASTD3_FILE_OPEN_MODE openMode )
        {
            base.Open( fileName, openMode );
        }

        #endregion
    }	
}
