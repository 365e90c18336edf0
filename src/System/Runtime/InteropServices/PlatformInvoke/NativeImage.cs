using System;
using System.IO;

namespace System.Runtime.InteropServices.PlatformInvoke
{
	public static class NativeImage
	{
		/// <summary>
		/// Returns the names in the export table of a PE image, in the table's order. The file is
		/// read directly, since imagehlp.dll is not on every platform.
		/// </summary>
		public static String[] OpenImage(String imageName, String directory)
		{
			using (BinaryReader Reader = new BinaryReader(File.OpenRead(Path.Combine(directory, imageName))))
			{
				Stream Image = Reader.BaseStream;
				if (Reader.ReadUInt16() != 0x5A4D)
					throw new BadImageFormatException("No MZ signature", imageName);
				Image.Position = 0x3C;
				Image.Position = Reader.ReadUInt32();
				if (Reader.ReadUInt32() != 0x4550)
					throw new BadImageFormatException("No PE signature", imageName);

				Image.Position += 2;
				int SectionCount = Reader.ReadUInt16();
				Image.Position += 12;
				long SectionTable = Reader.ReadUInt16() + (Image.Position += 2);
				ushort Magic = Reader.ReadUInt16();
				if (Magic != 0x10B && Magic != 0x20B)
					throw new BadImageFormatException("No PE32 or PE32+ optional header", imageName);

				// NumberOfRvaAndSizes, then the data directories, of which the export table is first.
				Image.Position += Magic == 0x20B ? 106 : 90;
				uint ExportTable = Reader.ReadUInt32() > 0 ? Reader.ReadUInt32() : 0;
				if (ExportTable == 0)
					return new String[0];

				// The export table and the names that it points to lie in one section, whose file
				// offset less its address turns their addresses into positions in the file.
				long Offset = 0;
				for (int Index = 0; Index < SectionCount; Index++)
				{
					Image.Position = SectionTable + Index * 40 + 8;
					uint Size = Reader.ReadUInt32(), Address = Reader.ReadUInt32();
					Image.Position += 4;
					if (ExportTable >= Address && ExportTable < Address + Size)
						Offset = Reader.ReadUInt32() - (long)Address;
				}

				Image.Position = ExportTable + Offset + 24;
				String[] Names = new String[Reader.ReadUInt32()];
				Image.Position += 4;
				long NameTable = Reader.ReadUInt32() + Offset;
				for (int Index = 0; Index < Names.Length; Index++)
				{
					Image.Position = NameTable + Index * 4;
					Image.Position = Reader.ReadUInt32() + Offset;
					System.Text.StringBuilder Name = new System.Text.StringBuilder();
					for (char Character = Reader.ReadChar(); Character != 0; Character = Reader.ReadChar())
						Name.Append(Character);
					Names[Index] = Name.ToString();
				}
				return Names;
			}
		}
	}
}
