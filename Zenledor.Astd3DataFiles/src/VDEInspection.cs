namespace Zenledor.Astd3DataFiles
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Zenledor.ASTDCommonInterfaces;
	using Zenledor.DomainObjects;

	/// <summary>
	/// One VD-Expert inspection of a machine: when it was made, the machine, and what was measured
	/// on its points and channels. Written through ASTDSerializerManager, so a point or channel that
	/// several measurements share is stored once and read back as one object.
	/// </summary>
	public class VDEInspection : IASTDStreamSerializer
	{
		public DateTime Time { get; set; }
		public Machine Machine { get; set; } = new Machine();
		public List<VDEInspectionMeasurement> Measurements { get; set; } = new List<VDEInspectionMeasurement>();

		public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{
			Time = DateTime.FromBinary(br.ReadInt64());
			// Machine's own stream methods are not implemented, so its properties are read here.
			Machine = new Machine();
			Machine.Name = br.ReadString();
			Machine.Comments = br.ReadString();
			Machine.Identifier = new Guid(br.ReadString());
			Machine.Number = br.ReadInt32();
			Machine.SerialNumber = br.ReadString();
			Measurements = (List<VDEInspectionMeasurement>)mng.ReadListObjectsFromStream(br,
				typeof(List<VDEInspectionMeasurement>), typeof(VDEInspectionMeasurement));
		}

		public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{
			bw.Write(Time.ToBinary());
			bw.Write(Machine.Name);
			bw.Write(Machine.Comments);
			bw.Write(Machine.Identifier.ToString());
			bw.Write(Machine.Number);
			bw.Write(Machine.SerialNumber);
			mng.WriteListObjectsToStream(Measurements, bw);
		}
	}

	/// <summary>
	/// A parameter or a wave measured on a point (and on one of its channels, null for points
	/// without channels): one value for a parameter, the samples for a wave.
	/// </summary>
	public class VDEInspectionMeasurement : IASTDStreamSerializer
	{
		public MachinePoint Point { get; set; }
		public ChannelProperties Channel { get; set; }
		public ParameterProperties Parameter { get; set; }
		public float[] Values { get; set; } = new float[0];

		public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{
			Point = (MachinePoint)mng.ReadObjectFromStream(br, typeof(MachinePoint));
			Channel = (ChannelProperties)mng.ReadObjectFromStream(br, typeof(ChannelProperties));
			// The concrete class (ParameterProperties, WaveProperties, ...) precedes the object.
			Type parameterType = typeof(ParameterProperties).Assembly.GetType(br.ReadString(), true);
			Parameter = (ParameterProperties)mng.ReadObjectFromStream(br, parameterType);
			Values = new float[br.ReadInt32()];
			for (int i = 0; i < Values.Length; i++)
				Values[i] = br.ReadSingle();
		}

		public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{
			mng.WriteObjectToStream(Point, bw);
			mng.WriteObjectToStream(Channel, bw);
			bw.Write(Parameter.GetType().FullName);
			mng.WriteObjectToStream(Parameter, bw);
			bw.Write(Values.Length);
			foreach (float value in Values)
				bw.Write(value);
		}
	}
}
