/*
 * Holds one 16-byte image entry: a 32-bit type management word, an image size, a data offset and
 * two 16-bit dependent entry numbers (4+4+4+2+2 bytes). The type management word packs three flags
 * into its top bits and a 24-bit type code into its low bits. TypeCode, IsParent, IsChild and
 * IsRep each read or rewrite only their own bits of that word and leave the rest untouched. The
 * other properties get and set their fields directly.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DaldeRex;
namespace Caldafen.Image
{
#pragma warning disable 660,661
public struct MpEntry
{
	public const int byteCount = 16;

	public abstract class TypeManagementConstant
	{
		public abstract class Mask
		{
			public const uint parent = 0x8000_0000u;
			public const uint child = 0x4000_0000u;
			public const uint rep = 0x2000_0000u;
			/// <summary>
			/// Covers bits 24 to 26 (0x0700_0000), which lie between the flag bits and the type
			/// code.
			/// </summary>
			public const uint dataFormat = 0b0111_0000_0000_0000_0000_0000_0000u;
			/// <summary>
			/// Low 24 bits (0x00FF_FFFF); every TypeCode constant below fits inside it.
			/// </summary>
			public const uint typeCode = 0b0000_0000_1111_1111_1111_1111_1111_1111u;
		}
		public abstract class TypeCode
		{
			public const uint mainImage = 0x30000u;
			public const uint vga = 0x1_0001u;
			public const uint fullHd = 0x1_0002u;
			public const uint panorama = 0x2_0001u;
			public const uint stereoView = 0x2_0002u;
			public const uint multiAngle = 0x2_0003u;
			public const uint undefined = 0u;
		}
	}
	//fields
	uint typeManagementInfo_;
	uint imageSize_;
	uint dataOffset_;
	ushort dependent1EntryNo_;
	ushort dependent2EntryNo_;
	//constructors

	public MpEntry(
		[In]uint typeManagementInfo,
		[In]uint imageSize,
		[In]uint dataOffset,
		[In]ushort dependent1EntryNo,
		[In]ushort dependent2EntryNo)
	{
		typeManagementInfo_ = typeManagementInfo;
		imageSize_ = imageSize;
		dataOffset_ = dataOffset;
		dependent1EntryNo_ = dependent1EntryNo;
		dependent2EntryNo_ = dependent2EntryNo;
	}
	//properties
	public uint TypeManagementInfo
	{
		get{
			return typeManagementInfo_;
		}
		[param: In]
		set{
			typeManagementInfo_ = value;
		}
	}
	public uint ImageSize
	{
		get{
			return imageSize_;
		}
		[param: In]
		set{
			imageSize_ = value;
		}
	}
	public uint DataOffset
	{
		get{
			return dataOffset_;
		}
		[param: In]
		set{
			dataOffset_ = value;
		}
	}
	public ushort Dependent1EntryNo
	{
		get{
			return dependent1EntryNo_;
		}
		[param: In]
		set{
			dependent1EntryNo_ = value;
		}
	}
	public ushort Dependent2EntryNo
	{
		get{
			return dependent2EntryNo_;
		}
		[param: In]
		set{
			dependent2EntryNo_ = value;
		}
	}
	public uint TypeCode
	{
		get{
			return typeManagementInfo_&TypeManagementConstant.Mask.typeCode;
		}
		[param: In]
		set{
			// Clears the old low 24 bits, then ORs in the new code masked to 24 bits, so flag bits
			// survive and any higher bits in value are dropped. For example, word 0x8000_0000 with
			// value 0x30000 becomes 0x8003_0000.
			typeManagementInfo_
				= (typeManagementInfo_&~TypeManagementConstant.Mask.typeCode)
					| (value&TypeManagementConstant.Mask.typeCode);
		}
	}
	public bool IsParent
	{
		[return : MarshalAs(UnmanagedType.U1)]
		get{
			// Same bit as Mask.parent.
			return (typeManagementInfo_&0x8000_0000u) != 0;
		}
		[param: In]
		[param: MarshalAs(UnmanagedType.U1)]
		set{
			if (value) {
				// Setting ORs the bit in and clearing ANDs with its complement, so the other 31
				// bits never change.
				typeManagementInfo_ |= 0x8000_0000u;
			} else {
				typeManagementInfo_ &= ~0x8000_0000u;
			}
		}
	}
	public bool IsChild
	{
		[return : MarshalAs(UnmanagedType.U1)]
		get{
			// Same bit as Mask.child, set and cleared the same way as IsParent.
			return (typeManagementInfo_&0x4000_0000u) != 0;
		}
		[param: In]
		[param: MarshalAs(UnmanagedType.U1)]
		set{
			if (value) {
				typeManagementInfo_ |= 0x4000_0000u;
			} else {
				typeManagementInfo_ &= ~0x4000_0000u;
			}
		}
	}
	public bool IsRep
	{
		[return : MarshalAs(UnmanagedType.U1)]
		get{
			// Same bit as Mask.rep, set and cleared the same way as IsParent.
			return (typeManagementInfo_&0x2000_0000u) != 0;
		}
		[param: In]
		[param: MarshalAs(UnmanagedType.U1)]
		set{
			if (value) {
				typeManagementInfo_ |= 0x2000_0000u;
			} else {
				typeManagementInfo_ &= ~0x2000_0000u;
			}
		}
	}
}
#pragma warning restore 660,661
}
