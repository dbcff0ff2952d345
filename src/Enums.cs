using System;

namespace ToolBox
{
  /// <summary>
  /// The TypeCode enumerator followed with few 
  /// negative values with indication to BuilderEx
  /// </summary>
  public enum TypeCodeEx : sbyte
  {
    /// <summary>
    /// Non-negative members copy System.TypeCode, so a TypeCode casts straight across; sbyte holds
    /// them, the largest being 18.
    /// </summary>
    Empty = TypeCode.Empty,
    Object = TypeCode.Object,
    DBNull = TypeCode.DBNull,
    Boolean = TypeCode.Boolean,
    Char = TypeCode.Char,
    SByte = TypeCode.SByte,
    Byte = TypeCode.Byte,
    Int16 = TypeCode.Int16,
    UInt16 = TypeCode.UInt16,
    Int32 = TypeCode.Int32,
    UInt32 = TypeCode.UInt32,
    Int64 = TypeCode.Int64,
    UInt64 = TypeCode.UInt64,
    Single = TypeCode.Single,
    Double = TypeCode.Double,
    Decimal = TypeCode.Decimal,
    DateTime = TypeCode.DateTime,
    String = TypeCode.String,
    /// <summary>
    /// Negative members never clash with TypeCode values, which are all zero or more.
    /// </summary>
    ListBegin = -1,   // this is artificial, indicate the type the follows is not TypeCode itslef
    ListEnd = -2,   // this is artificial, indicates end of the list
    TimeSpan = -3,
    True = -4,
    False = -5,      // this is BOOL only encapsualated in the bit-field of the type (do not write any data)
    ByteArray = -6
  };
  /// <summary>
  /// The useful Win32 error modes. 
  /// </summary>
  public enum ErrorModes
  {
    /// <summary>
    /// Each value is a separate bit, so they can be OR-ed together; Default sets none.
    /// </summary>
    Default = 0x0,
    FailCriticalErrors = 0x0001,
    NoGpFaultErrorBox = 0x0002,
    NoAlignmentFaultExcept = 0x0004,
    NoOpenFileErrorBox = 0x8000,
  }
} // of namespace ToolBox
