using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenledor.DPE_Common
{
	public abstract class Block
	{
		protected Block()
		{
		}

		/// <summary>
		/// ID stays -1 until assigned and is excluded from XML serialization, so a deserialized
		/// block must be given its ID again.
		/// </summary>
		private int id = -1;
		[XmlIgnore]
		public int ID { get { return id; } set { id = value; } }

		public const string DEFAULT_TAG_NAME = "Undefined";
		private string tag = DEFAULT_TAG_NAME;
		public string Tag { get { return tag; } set { tag = value; } }

		/// <summary>
		/// Dpe is not serialized either; a deserialized block has no engine until one is set.
		/// </summary>
		private Engine dpe;
		[XmlIgnore]
		public Engine Dpe { get { return dpe; } set { dpe = value; } }

		/// <summary>
		/// Base lifecycle stages succeed and do nothing; subclasses override only what they need.
		/// </summary>
		public virtual bool Init() { bool result = true; return result; }
/*
 * Initialize block here, check if all specified input(reg,block) and output(reg)
 * declarations are corresponding to existing ones.
 * Also do memory allocation if needed, i.e. to avoid memory allocations during
 * execution. 
 */
		public virtual bool Activate() { bool result = true; return result; }

		public virtual void Execute() { return; }

		public virtual void DeActivate() { return; }

		public virtual void DeInit() { return; }
/*
 * Implement block termination and memory deallocation here.
 */

		private List<int> nodes = new List<int>();
		public List<int> Nodes { get { return nodes; } set { nodes = value; } }
	}
}
