/*
 * Models a print order as a task ID plus a list of Print items giving file, width, height,
 * quantity, border and surface. The two subclasses differ only in XML root, DX100 or D700, so one
 * model serializes to either format.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XmlLibrary
{
	[Serializable]
	[XmlRoot(ElementName="Print")]
	public class Print
	{
		[XmlIgnore]
		public bool Fit;

		[XmlElement(ElementName="File")]
		public string File { get; set; }

		[XmlElement(ElementName="Width")]
		public double WidthIn { get; set; }

		[XmlElement(ElementName="Height")]
		public double HeightIn { get; set; }

		public int Qty { get; set; }

		public int Border { get; set; }

		public int Surface { get; set; }

		/// <summary>
		/// Returns the text between the first two hyphens of the file name plus its extension, so
		/// "ABC-sunset-001.jpg" gives "sunset.jpg". With fewer than two hyphens the whole file name
		/// is returned, longer names are cut to 20 characters plus "...", and any exception yields
		/// an empty string.
		/// </summary>
		[XmlIgnore]
		public string DisplayImageName
		{
			get
			{
				try
				{
					var fileNameWIthExtension = System.IO.Path.GetFileName(this.File);
					var fileExtension = System.IO.Path.GetExtension(this.File);
					var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(this.File);
					var index1 = fileNameWithoutExtension.IndexOf('-');
					if (index1 < 0)
					{
						return fileNameWIthExtension;
					}
					var index2 = fileNameWithoutExtension.IndexOf('-', index1+1);
					if (index2 < 0)
					{
						return fileNameWIthExtension;
					}
					var nameLength = index2 - index1 - 1;
					if (nameLength >= fileNameWithoutExtension.Length)
					{
						return fileNameWIthExtension;
					}

					string name;
					try
					{
						name = fileNameWithoutExtension.Substring(index1 + 1, nameLength);
					}
					catch (System.Exception)
					{
						return "image";
					}

					if (name.Length > 20)
					{
						name = name.Substring(0, 20) + "...";
					}

					return name + fileExtension;
				}
				catch (System.Exception)
				{
					return string.Empty;
				}
			}
		}
	}

	public class PrintOrder
	{
		public string TaskID { get; set; }

		/// <summary>
		/// Ignored by XML, so a deserialized order gets a new GUID, not its saved one.
		/// </summary>
		[XmlIgnore]
		public Guid Id { get; set; } = Guid.NewGuid();

		public List<Print> Prints { get; set; } = new List<Print>();
	}

	[Serializable]
	[XmlRoot(ElementName = "DX100")]
	public class XmlPrintOrderDx100 : PrintOrder
	{
	}

	[Serializable]
	[XmlRoot(ElementName="D700")]
	public class XmlPrintOrderD700 : PrintOrder
	{
	}
}
