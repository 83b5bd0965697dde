/*
 * Holds one 12-byte directory entry: a 16-bit tag, a 16-bit type code, a 32-bit count and a 32-bit
 * data word. Reading Data for either 16-bit type keeps only the low half of the word and stores it
 * back, so the read itself changes the entry. IsShortOrLong picks out the unsigned 16- and 32-bit
 * types.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DaldeRex;
namespace Caldafen.Image
{
public struct IfdEntry
{
	public const int byteCount = 12;
	public enum DataType : ushort
	{
		byteType = 1,
		asciiType,
		shortType,
		longType,
		rationalType,
		sbyteType,
		undefinedType,
		sshortType,
		slongType,
		srationalType,
		floatType,
		doubleType,
	}
	abstract class Default
	{
		public const ushort tag_ = 0;
		public const DataType type_ = DataType.byteType;
		public uint countField_ = 0;
		public const uint data = 0;
	}
	//constants
	const uint shortTypeMask = 0xFFFFu;
	//fields
	ushort tag_;
	DataType type_;
	uint countField_;
	uint data_;
	//constructors
	public IfdEntry(
		[In]ushort tag,
		[In]DataType type,
		[In]uint countField,
		[In]uint data)
	{
		// Subtracting 1 in ushort wraps 0 to 65535, so one comparison admits only codes 1 to 12:
		// byteType gives 0 and passes, while 0 gives 65535 and fails.
		Debug.Assert((ushort)((ushort)type - 1) <= 12 - 1);
		tag_ = tag;
		type_ = type;
		countField_ = countField;
		data_ = data;
	}
	//properties
	public ushort Tag
	{
		get{
			return tag_;
		}
		[param: In]
		set{
			tag_ = value;
		}
	}
	public DataType Type
	{
		get{
			return type_;
		}
		[param: In]
		set{
			type_ = value;
		}
	}
	public uint CountField
	{
		[param: In]
		set{
			countField_ = value;
		}
		get{
			return countField_;
		}
	}
	public uint Data
	{
		[param: In]
		set{
			data_ = value;
		}
		get{
			switch (type_) {
			case DataType.shortType:
			case DataType.sshortType:
				// For example, 0x12345678 becomes 0x5678.
				uint result = (data_&shortTypeMask);
				data_ = result;
				return result;
			default:
				return data_;
			}
		}
	}
	//methods
	[return : MarshalAs(UnmanagedType.U1)]
	public bool IsShortOrLong()
	{
		switch (type_) {
		case DataType.shortType:
		case DataType.longType:
			return true;
		default:
			return false;
		}
	}
}
}
