/*
 * Named integer constants plus a few static helpers that turn a packed identifier into text.
 * FormatGuid and FormatRawGuid read the same four fields (High, Mid, Low, Sequence) from two
 * struct layouts. When High is zero they print Low, Sequence and Mid as dotted hex. Otherwise each
 * field goes through SwapUInt32 or SwapUInt16 and then EncodeBase64, and the pieces are joined.
 * EncodeBase64 is the shared encoder, and its offset argument makes a 4-byte or 2-byte field come
 * out as a whole number of 6-bit characters.
 */
using System;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Transactions;
using Devart.Common;

namespace Devart.Data.Oracle {
	#pragma warning disable
	/// <summary>
	/// All members shown are constants, static methods or nested structs, so none of them needs an
	/// instance of this class.
	/// </summary>
	internal class IdFormatter
	{
	
		#region Constants
	
		/// <summary>
		/// From Mode1 upward each Mode constant is a single bit, so several can be combined with |
		/// and tested with &amp;. Mode0 is the empty set.
		/// </summary>
		internal const int Mode0 = 0;
		internal const int Mode1 = 1;
		internal const int Mode2 = 2;
		internal const int Mode4 = 4;
		internal const int Mode8 = 8;
		internal const int Mode16 = 0x10;
		internal const int Mode32 = 0x20;
		internal const int Mode64 = 0x40;
		internal const int Mode128 = 0x80;
		internal const int Mode256 = 0x100;
		internal const int Mode512 = 0x200;
		internal const int Mode1024 = 0x400;
		internal const int Mode16384 = 0x4000;
		internal const int Mode131072 = 0x20000;
		internal const int Mode4194304 = 0x400000;
		internal const int Mode8388608 = 0x800000;
		/// <summary>
		/// Holds the same bit as Mode512 but is typed uint, so it can be OR-ed into a uint flag
		/// word without a cast.
		/// </summary>
		internal const uint ModeUnsigned512 = 0x200;
		/// <summary>
		/// HandleTypeFirst and HandleTypeLast equal HandleType1 and HandleType17, so a range check
		/// between them covers 0x1 to 0x11. HandleType18 and every HandleType after it fall outside
		/// that pair.
		/// </summary>
		internal const int HandleTypeFirst = 1;
		internal const int HandleType1 = 0x1;
		internal const int HandleType2 = 0x2;
		internal const int HandleType3 = 0x3;
		internal const int HandleType4 = 0x4;
		internal const int HandleType5 = 0x5;
		internal const int HandleType6 = 0x6;
		internal const int HandleType7 = 0x7;
		internal const int HandleType8 = 0x8;
		internal const int HandleType9 = 0x9;
		internal const int HandleType10 = 0xa;
		internal const int HandleType11 = 0xb;
		internal const int HandleType12 = 0xc;
		internal const int HandleType13 = 0xd;
		internal const int HandleType14 = 0xe;
		internal const int HandleType15 = 0xf;
		internal const int HandleType16 = 0x10;
		internal const int HandleType17 = 0x11;
		internal const int HandleTypeLast = 0x11;
		internal const int HandleType18 = 0x12;
		internal const int HandleType19 = 0x13;
		internal const int HandleType26 = 0x1a;
		internal const int HandleType27 = 0x1b;
		internal const int HandleType28 = 0x1c;
		internal const int HandleType273 = 0x111;
		/// <summary>
		/// A single bit (bit 24). It overlaps none of the HandleType values above, the largest of
		/// which is 0x111.
		/// </summary>
		internal const int HandleFlag16777216 = 0x1000000;
		internal const int CredentialKind0 = 0x0;
		internal const int CredentialKind1 = 0x1;
		internal const int CredentialKind2 = 0x2;
		internal const int CredentialKind3 = 0x3;
		internal const int Attribute473 = 0x1d9;
		internal const int FetchMode1 = 1;
		internal const int FetchMode0 = 0;
		internal const int FetchMode2 = 2;
		internal const int FetchMode3 = 3;
		internal const int BindOption1 = 1;
		internal const int BindOption512 = 0x0200;
		internal const int ProtocolErrors = 0x04;
		internal const int BindOption8 = 0x08;
		internal const int BindOption16 = 0x10;
		internal const int BindOption32 = 0x20;
		internal const int ParseMode1 = 0x0001;
		internal const int ParseMode2 = 0x2;
		internal const int ParseMode3 = 0x3;
		internal const int Limit50 = 50;
		/// <summary>
		/// ParamAttribute50 to ParamAttribute80 carry the same numbers as Attribute50 to
		/// Attribute80 further down, so a value compares equal under either name.
		/// </summary>
		internal const int ParamAttribute50 = 0x32;
		internal const int ParamAttribute51 = 0x33;
		internal const int ParamAttribute52 = 0x34;
		internal const int ParamAttribute53 = 0x35;
		internal const int ParamAttribute54 = 0x36;
		internal const int ParamAttribute55 = 0x37;
		internal const int ParamAttribute56 = 0x38;
		internal const int ParamAttribute57 = 0x39;
		internal const int ParamAttribute58 = 0x3A;
		internal const int ParamAttribute59 = 0x3B;
		internal const int ParamAttribute60 = 0x3C;
		internal const int ParamAttribute61 = 0x3D;
		internal const int ParamAttribute62 = 0x3E;
		internal const int ParamAttribute63 = 0x3F;
		internal const int ParamAttribute64 = 0x40;
		internal const int ParamAttribute65 = 0x41;
		internal const int ParamAttribute66 = 0x42;
		internal const int ParamAttribute67 = 0x43;
		internal const int ParamAttribute68 = 0x44;
		internal const int ParamAttribute69 = 0x45;
		internal const int ParamAttribute70 = 0x46;
		internal const int ParamAttribute71 = 0x47;
		/// <summary>
		/// Repeats the value of ParamAttribute71. C# rejects two case labels with the same constant
		/// value in one switch, so a switch can use only one of these two names.
		/// </summary>
		internal const int ParamAttribute71Alt = 0x47;
		internal const int ParamAttribute77 = 0x4D;
		internal const int ParamAttribute78 = 0x4E;
		internal const int ParamAttribute79 = 0x4F;
		internal const int ParamAttribute80 = 0x50;
		internal const int DescribeOption0 = 0x0;
		internal const int DescribeOption1 = 0x1;
		internal const int BufferSize200 = 0xC8;
		internal const int BufferSize100 = 0x64;
		/// <summary>
		/// The ReturnCode and ResultCode groups mix negative and positive values, so any variable
		/// holding them must be a signed type.
		/// </summary>
		internal const int ReturnCodeMinus1 = -1;
		internal const int ReturnCodeMinus2 = -2;
		internal const int ReturnCode99 = 0x63;
		internal const int ReturnCodeMinus3123 = -3123;
		internal const int ReturnCodeMinus24200 = -24200;
		internal const int Size16 = 0x10;
		internal const int Size32 = 32;
		internal const int Size128 = 0x80;
		internal const int ServerError3114 = 3114;
		internal const int ServerError28 = 28;
		internal const int ServerError1012 = 1012;
		internal const int ServerError3121 = 3121;
		internal const int ServerError3113 = 3113;
		/// <summary>
		/// Repeats the value of ServerError1012.
		/// </summary>
		internal const int ServerError1012Alt = 1012;
		internal const int Count16 = 16;
		internal const int LobFlag1 = 0x1;
		internal const int LobFlag2 = 0x2;
		internal const int LobFlag4 = 0x4;
		/// <summary>
		/// ByteMask keeps the low byte, Mask65280 keeps the second byte and Mask983040 keeps bits
		/// 16 to 19; the other Mask values are single bits. For example, 0x12345 &amp; Mask65280 =
		/// 0x2300 and 0x12345 &amp; Mask983040 = 0x10000.
		/// </summary>
		internal const int ByteMask = 0xFF;
		internal const int Mask256 = 0x100;
		internal const int Mask512 = 0x200;
		internal const int Mask1024 = 0x400;
		internal const int Mask65280 = 0xff00;
		internal const int Mask65536 = 0x10000;
		internal const int Mask131072 = 0x20000;
		internal const int Mask983040 = 0xf0000;
		internal const int Mask1048576 = 0x100000;
		internal const int Length64 = 64;
		internal const int CharsetForm1 = 0x01;
		internal const int CharsetForm2 = 0x2;
		internal const int CharsetForm3 = 0x3;
		internal const int ObjectKind0 = 0x000;
		internal const int ObjectKind1 = 0x0001;
		internal const int ObjectKind2 = 0x2;
		internal const int ObjectKind3 = 0x3;
		internal const int ObjectKind4 = 0x4;
		internal const int ObjectKind5 = 0x5;
		internal const int ObjectKind6 = 0x6;
		internal const int ObjectKind7 = 0x7;
		internal const int ObjectKind8 = 0x8;
		internal const int ObjectKind9 = 0x9;
		internal const int ObjectKind10 = 0xa;
		internal const int ObjectKind11 = 0xb;
		internal const int ObjectKind12 = 0xc;
		internal const int ObjectKind13 = 0xd;
		internal const int ObjectKind14 = 0xe;
		internal const int ObjectKind15 = 0xf;
		internal const int ObjectKind16 = 0x10;
		internal const int ObjectKind17 = 0x11;
		internal const int ObjectKind18 = 0x12;
		internal const int Attribute1 = 1;
		internal const int Attribute2 = 2;
		internal const int Attribute3 = 3;
		internal const int Attribute4 = 4;
		internal const int Attribute5 = 5;
		internal const int Attribute6 = 6;
		internal const int Attribute7 = 7;
		internal const int Attribute8 = 8;
		internal const int Attribute9 = 9;
		internal const int Attribute10 = 0xa;
		internal const int Attribute11 = 0xb;
		internal const int Attribute12 = 0xc;
		internal const int Attribute13 = 0xd;
		internal const int Attribute14 = 0xe;
		internal const int Attribute15 = 0xf;
		internal const int Attribute16 = 16;
		/// <summary>
		/// Attribute16Alt and Attribute17Alt repeat the values of Attribute16 and Attribute17.
		/// </summary>
		internal const int Attribute16Alt = 0x10;
		internal const int Attribute17 = 0x11;
		internal const int Attribute17Alt = 0x11;
		internal const int Attribute18 = 0x12;
		internal const int Attribute19 = 0x13;
		internal const int Attribute20 = 0x14;
		internal const int Attribute21 = 0x15;
		internal const int Attribute22 = 0x16;
		internal const int Attribute23 = 0x17;
		internal const int Attribute24 = 0x18;
		internal const int Attribute25 = 0x19;
		internal const int Attribute26 = 0x1a;
		internal const int Attribute27 = 0x1B;
		internal const int Attribute28 = 0x1C;
		internal const int Attribute29 = 0x1d;
		internal const int Attribute30 = 0x1e;
		internal const int Attribute31 = 0x1f;
		internal const int Attribute32 = 0x20;
		internal const int Attribute33 = 0x21;
		internal const int Attribute163 = 163;
		internal const int Attribute34 = 0x22;
		internal const int Attribute35 = 0x23;
		internal const int Attribute36 = 0x24;
		internal const int Attribute37 = 0x25;
		internal const int Attribute38 = 0x26;
		internal const int Attribute39 = 0x27;
		internal const int Attribute40 = 0x28;
		internal const int Attribute41 = 0x29;
		internal const int Attribute42 = 0x2A;
		internal const int Attribute43 = 0x2B;
		internal const int Attribute44 = 0x2C;
		internal const int Attribute45 = 0x2D;
		internal const int Attribute46 = 0x2E;
		internal const int Attribute47 = 0x2F;
		internal const int Attribute48 = 0x30;
		internal const int Attribute49 = 0x31;
		internal const int Attribute50 = 0x32;
		internal const int Attribute51 = 0x33;
		internal const int Attribute52 = 0x34;
		internal const int Attribute53 = 0x35;
		internal const int Attribute54 = 0x36;
		internal const int Attribute55 = 0x37;
		internal const int Attribute56 = 0x38;
		internal const int Attribute57 = 0x39;
		internal const int Attribute58 = 0x3A;
		internal const int Attribute59 = 0x3B;
		internal const int Attribute60 = 0x3C;
		internal const int Attribute61 = 0x3D;
		internal const int Attribute62 = 0x3E;
		internal const int Attribute63 = 0x3F;
		internal const int Attribute64 = 0x40;
		internal const int Attribute65 = 0x41;
		internal const int Attribute66 = 0x42;
		internal const int Attribute68 = 68;
		internal const int Attribute69 = 0x45;
		internal const int Attribute70 = 0x46;
		internal const int Attribute71 = 0x47;
		internal const int Attribute72 = 0x48;
		internal const int Attribute73 = 0x49;
		internal const int Attribute74 = 0x4A;
		internal const int Attribute75 = 0x4B;
		internal const int Attribute76 = 0x4C;
		internal const int Attribute77 = 0x4D;
		internal const int Attribute78 = 0x4E;
		internal const int Attribute79 = 0x4F;
		internal const int Attribute80 = 0x50;
		internal const int Attribute81 = 0x51;
		internal const int Attribute82 = 0x52;
		internal const int Attribute83 = 0x53;
		internal const int Attribute84 = 0x54;
		internal const int Attribute85 = 0x55;
		internal const int Attribute86 = 0x56;
		internal const int Attribute87 = 0x57;
		internal const int Attribute88 = 0x58;
		internal const int Attribute89 = 0x59;
		internal const int Attribute90 = 0x5A;
		internal const int Attribute91 = 0x5B;
		internal const int Attribute92 = 0x5C;
		internal const int Attribute93 = 0x5D;
		internal const int Attribute94 = 0x5E;
		internal const int Attribute95 = 0x5F;
		internal const int Attribute96 = 0x60;
		internal const int Attribute97 = 0x61;
		internal const int Attribute98 = 0x62;
		internal const int Attribute99 = 0x63;
		internal const int Attribute100 = 100;
		internal const int Attribute101 = 0x65;
		internal const int Attribute102 = 0x66;
		internal const int Attribute103 = 0x67;
		internal const int Attribute104 = 0x68;
		internal const int Attribute105 = 0x69;
		internal const int Attribute106 = 0x6A;
		internal const int Attribute107 = 0x6B;
		internal const int Attribute108 = 0x6C;
		internal const int Attribute109 = 0x6D;
		internal const int Attribute110 = 0x6E;
		internal const int Attribute111 = 0x6F;
		internal const int Attribute112 = 0x70;
		internal const int Attribute113 = 0x71;
		internal const int Attribute114 = 0x72;
		internal const int Attribute115 = 0x73;
		internal const int Attribute116 = 0x74;
		internal const int Attribute117 = 0x75;
		internal const int Attribute118 = 0x76;
		internal const int Attribute119 = 0x77;
		internal const int Attribute120 = 0x78;
		internal const int Attribute121 = 0x79;
		internal const int Attribute122 = 0x7A;
		internal const int Attribute123 = 0x7B;
		internal const int Attribute124 = 0x7C;
		internal const int Attribute125 = 0x7D;
		internal const int Attribute126 = 0x7E;
		internal const int Attribute127 = 0x7F;
		internal const int Attribute128 = 0x80;
		internal const int Attribute129 = 0x81;
		internal const int Attribute130 = 0x82;
		internal const int Attribute131 = 0x83;
		internal const int Attribute132 = 0x84;
		internal const int Attribute133 = 0x85;
		internal const int Attribute134 = 0x86;
		internal const int Attribute135 = 0x87;
		internal const int Attribute136 = 0x88;
		internal const int Attribute137 = 0x89;
		internal const int Attribute138 = 0x8A;
		internal const int Attribute139 = 0x8B;
		internal const int Attribute140 = 0x8C;
		internal const int Attribute141 = 0x8D;
		internal const int Attribute150 = 150;
		internal const int Attribute167 = 0xA7;
		internal const int Attribute278 = 0x116;
		internal const int Attribute414 = 0x19E;
		internal const int Attribute390 = 0x186;
		internal const int StatementFlag1 = 0x1;
		internal const int StatementFlag2 = 0x02;
		internal const int StatementFlag4 = 0x04;
		internal const int StatementFlag8 = 0x08;
		internal const int StatementFlag16 = 0x10;
		internal const int StatementFlag32 = 0x20;
		internal const int TransactionFlag1 = 0x1;
		internal const int TransactionFlag2 = 0x2;
		internal const int TransactionFlag4 = 0x4;
		internal const int CommitOption1 = 0x1;
		internal const int ConnectionStatus1 = 0x1;
		internal const int ConnectionStatus2 = 0x2;
		internal const int Attribute406 = 0x196;
		internal const int Attribute407 = 0x197;
		internal const int Attribute408 = 0x198;
		internal const int Attribute409 = 0x199;
		internal const int Attribute410 = 0x19A;
		internal const int Attribute411 = 0x19B;
		internal const int Attribute412 = 0x19C;
		internal const int Attribute413 = 0x19D;
		internal const int Attribute422 = 0x1A6;
		internal const int Attribute423 = 0x1A7;
		internal const int Attribute424 = 0x1A8;
		internal const int Attribute425 = 0x1A9;
		internal const int Attribute365 = 0x16D;
		/// <summary>
		/// Repeats the value of Attribute407.
		/// </summary>
		internal const int Attribute407Alt = 0x197;
		internal const int Attribute304 = 0x130;
		internal const int PieceMinus1 = -1;
		internal const int Piece3 = 3;
		internal const int Piece2 = 2;
		internal const int Piece1 = 1;
		internal const int PinOption0 = 0x00;
		internal const int PinOption1 = 0x01;
		internal const int PinOption2 = 2;
		internal const int PinOption3 = 3;
		internal const int PinOption4 = 4;
		internal const int PinOption5 = 5;
		internal const int PinOption6 = 6;
		internal const int PinOption7 = 7;
		internal const int LockOption1 = 0x01;
		internal const int LockOption0 = 0x00;
		internal const int LockOption2 = 2;
		internal const int ObjectFlag4 = 0x4;
		internal const int ObjectFlag8 = 0x8;
		internal const int ObjectFlag16 = 0x10;
		internal const int ObjectFlag32 = 0x20;
		internal const int ObjectFlag64 = 0x40;
		internal const int ObjectAttribute225 = 225;
		internal const int ObjectAttribute226 = 226;
		internal const int ObjectAttribute227 = 227;
		internal const int ObjectAttribute228 = 228;
		internal const int ObjectAttribute229 = 229;
		internal const int ObjectAttribute230 = 230;
		internal const int ObjectAttribute231 = 231;
		internal const int ObjectAttribute232 = 232;
		internal const int ObjectAttribute233 = 233;
		internal const int ObjectAttribute234 = 234;
		internal const int ObjectAttribute235 = 235;
		internal const int ObjectAttribute236 = 236;
		internal const int ObjectAttribute237 = 237;
		internal const int Attribute308 = 0x134;
		internal const int Attribute309 = 0x135;
		internal const int EventMode0 = 0x00;
		internal const int EventMode1 = 0x01;
		internal const int EventMode2 = 0x02;
		internal const int Attribute401 = 0x191;
		internal const int Attribute402 = 0x192;
		internal const int Attribute403 = 0x193;
		internal const int Attribute404 = 0x194;
		/// <summary>
		/// Repeats the value of Attribute425; SubscriptionAttribute425 further down holds the same
		/// number too.
		/// </summary>
		internal const int Attribute425Alt = 0x1A9;
		internal const int Attribute426 = 0x1AA;
		internal const int NotifyMode0 = 0x00;
		internal const int NotifyMode1 = 0x01;
		internal const int NotifyMode2 = 0x02;
		internal const int NotifyMode3 = 0x03;
		internal const int Attribute142 = 142;
		internal const int Attribute143 = 143;
		internal const int Attribute144 = 144;
		internal const int Attribute145 = 145;
		internal const int Attribute146 = 146;
		internal const int Attribute147 = 147;
		internal const int Attribute176 = 176;
		internal const int Attribute182 = 182;
		internal const int ParameterMode1 = 0x1;
		internal const int ParameterMode2 = 0x2;
		internal const int ParameterMode3 = 0x3;
		internal const int CallbackCode1 = 0x0001;
		internal const int CallbackCode2 = 2;
		internal const int CallbackCode3 = 3;
		internal const int CallbackCode4 = 4;
		internal const int CallbackCode5 = 5;
		internal const int CallbackCode6 = 6;
		internal const int CallbackCode7 = 7;
		internal const int CallbackCode8 = 8;
		internal const int CallbackCode9 = 9;
		internal const int CallbackCode10 = 0xa;
		internal const int CallbackCode16 = 16;
		internal const int SqlType0 = 0x00;
		internal const int SqlType1 = 0x01;
		internal const int SqlType2 = 0x02;
		internal const int SqlType3 = 0x03;
		internal const int SqlType4 = 0x4;
		internal const int SqlType5 = 0x5;
		internal const int SqlType6 = 0x6;
		internal const int SqlType7 = 0x7;
		internal const int SqlType8 = 8;
		internal const int SqlType9 = 9;
		internal const int SqlType10 = 0xa;
		internal const int SqlType11 = 0xb;
		internal const int SqlType12 = 0xc;
		internal const int SqlType15 = 15;
		internal const int SqlType21 = 21;
		internal const int SqlType22 = 22;
		internal const int SqlType23 = 23;
		internal const int SqlType24 = 24;
		internal const int SqlType68 = 68;
		internal const int SqlType91 = 91;
		internal const int SqlType94 = 94;
		internal const int SqlType95 = 95;
		internal const int SqlType96 = 96;
		internal const int SqlType97 = 97;
		internal const int SqlType100 = 100;
		internal const int SqlType101 = 101;
		internal const int SqlType102 = 102;
		internal const int SqlType104 = 104;
		internal const int SqlType105 = 105;
		internal const int SqlType106 = 106;
		internal const int SqlType108 = 108;
		internal const int SqlType110 = 110;
		internal const int SqlType112 = 112;
		internal const int SqlType113 = 113;
		internal const int SqlType114 = 114;
		internal const int SqlType115 = 115;
		internal const int SqlType116 = 116;
		internal const int SqlType122 = 122;
		internal const int SqlType155 = 155;
		internal const int SqlType156 = 156;
		internal const int SqlType250 = 250;
		internal const int SqlType251 = 251;
		internal const int SqlType252 = 252;
		internal const int SqlType123 = 123;
		internal const int SqlType184 = 184;
		internal const int SqlType185 = 185;
		internal const int SqlType186 = 186;
		internal const int SqlType187 = 187;
		internal const int SqlType188 = 188;
		internal const int SqlType189 = 189;
		internal const int SqlType190 = 190;
		internal const int SqlType208 = 208;
		internal const int SqlType232 = 232;
		internal const int NlsSetting32001 = 32001;
		internal const int NlsSetting32002 = 32002;
		internal const int NlsSetting32003 = 32003;
		internal const int NlsSetting32004 = 32004;
		internal const int NlsSetting32005 = 32005;
		internal const int NlsSetting32006 = 32006;
		internal const int ExternalType110 = 0x6E;
		internal const int ExternalType12 = 12;
		internal const int ExternalType27 = 0x1b;
		internal const int ExternalType28 = 0x1c;
		internal const int ExternalType29 = 0x1d;
		internal const int ExternalType21 = 0x15;
		internal const int ExternalType22 = 0x16;
		internal const int ExternalType4 = 0x04;
		internal const int ExternalType2 = 0x02;
		internal const int ExternalType7 = 0x07;
		internal const int ExternalType23 = 0x17;
		internal const int ExternalType25 = 0x19;
		internal const int ExternalType26 = 0x1a;
		internal const int ExternalType245 = 0xf5;
		internal const int ExternalType246 = 0xf6;
		internal const int ExternalType3 = 0x03;
		internal const int ExternalType95 = 95;
		internal const int ExternalType32 = 0x20;
		internal const int ExternalType9 = 0x9;
		internal const int ExternalType96 = 0x60;
		internal const int ExternalType1 = 1;
		internal const int ExternalType105 = 0x69;
		internal const int ExternalType247 = 0xf7;
		internal const int ExternalType248 = 0xf8;
		internal const int ExternalType108 = 0x6C;
		internal const int ExternalType58 = 58;
		internal const int ExternalType122 = 0x7A;
		internal const int ExternalType113 = 113;
		internal const int ExternalType112 = 112;
		internal const int ExternalType185 = 185;
		internal const int ExternalType186 = 186;
		internal const int ExternalType187 = 187;
		internal const int ExternalType188 = 188;
		internal const int ExternalType232 = 232;
		internal const int ExternalType189 = 189;
		internal const int ExternalType190 = 190;
		internal const int ExternalType228 = 228;
		internal const int ExternalType320 = 320;
		/// <summary>
		/// Repeats the value of ExternalType228.
		/// </summary>
		internal const int ExternalType228Alt = 228;
		internal const int ExternalType235 = 235;
		internal const int ExternalType286 = 286;
		internal const int ExternalType287 = 287;
		internal const int ExternalType288 = 288;
		internal const int ExternalType114 = 114;
		internal const int ExternalType115 = 115;
		internal const int ExternalType101 = 101;
		internal const int ExternalType100 = 100;
		internal const int ExternalType104 = 104;
		internal const int ResultCode0 = 0x0;
		internal const int ResultCodeMinus1 = -1;
		internal const int ResultCodeMinus2 = -2;
		internal const int ResultCodeMinus3 = -3;
		internal const int ExecuteFlag2 = 2;
		internal const int ExecuteFlag4 = 0x4;
		internal const int ExecuteFlag8 = 0x08;
		internal const int ExecuteFlag16 = 0x10;
		internal const int ExecuteFlag32 = 0x20;
		internal const int ExecuteFlag64 = 0x40;
		internal const int ExecuteFlag128 = 0x80;
		internal const int FunctionCode1 = 0x01;
		internal const int FunctionCode2 = 0x02;
		internal const int FunctionCode3 = 0x03;
		internal const int FunctionCode4 = 0x04;
		internal const int FunctionCode5 = 0x05;
		internal const int FunctionCode6 = 0x06;
		internal const int FunctionCode7 = 0x07;
		internal const int FunctionCode8 = 0x08;
		internal const int FunctionCode9 = 0x09;
		internal const int FunctionCode10 = 0x0a;
		internal const int FunctionCode11 = 0x0b;
		internal const int ProtocolCode50 = 50;
		internal const int ProtocolCode51 = 51;
		internal const int ProtocolCode52 = 52;
		internal const int ProtocolCode53 = 53;
		internal const int ProtocolCode100 = 100;
		internal const int TypeCode210 = 210;
		internal const int TypeCode211 = 211;
		internal const int TypeCode212 = 212;
		internal const int TypeCode213 = 213;
		internal const int TypeCode214 = 214;
		internal const int TypeCode215 = 215;
		internal const int TypeCode216 = 216;
		internal const int TypeCode217 = 217;
		internal const int TypeCode218 = 218;
		internal const int TypeCode219 = 219;
		internal const int TypeCode220 = 220;
		internal const int TypeCode221 = 221;
		internal const int TypeCode222 = 222;
		internal const int TypeCode223 = 223;
		internal const int TypeCode224 = 224;
		internal const int TypeCode225 = 225;
		internal const int TypeCode226 = 226;
		internal const int TypeCode227 = 227;
		internal const int TypeCode228 = 228;
		internal const int TypeCode229 = 229;
		internal const int TypeCode230 = 230;
		internal const int TypeCode231 = 231;
		internal const int TypeCode232 = 232;
		internal const int TypeCode233 = 233;
		internal const int TypeCode234 = 234;
		internal const int TypeCode279 = 0x117;
		internal const int TypeCode286 = 0x11e;
		internal const int TypeCode235 = 235;
		internal const int TypeCode236 = 236;
		internal const int TypeCode237 = 237;
		internal const int TypeCode238 = 238;
		internal const int TypeCode239 = 239;
		internal const int TypeCode240 = 240;
		internal const int TypeCode241 = 241;
		internal const int TypeCode242 = 242;
		internal const int TypeCode243 = 243;
		internal const int TypeCode244 = 244;
		internal const int TypeCode245 = 245;
		internal const int TypeCode246 = 0xF6;
		internal const int TypeCode247 = 247;
		internal const int TypeCode248 = 248;
		internal const int TypeCode249 = 249;
		internal const int TypeCode8 = 8;
		internal const int TypeCode250 = 250;
		internal const int AuthMode1 = 0x1;
		internal const int AuthMode2 = 2;
		internal const int AuthMode3 = 3;
		internal const int ShutdownMode0 = 0;
		internal const int ShutdownMode2 = 2;
		internal const int SessionMode0 = 0;
		internal const int SessionMode1 = 1;
		internal const int SessionMode2 = 2;
		internal const int SessionMode3 = 3;
		internal const int PurityMode1 = 1;
		internal const int PurityMode2 = 2;
		internal const int ConnectFlag2 = 0x2;
		internal const int ConnectFlag4 = 0x4;
		internal const int ConnectFlag8 = 0x8;
		internal const int ConnectFlag16 = 0x10;
		internal const int ConnectFlag32 = 0x20;
		internal const int VersionMajor10 = 0xa;
		internal const int VersionMajor9 = 9;
		internal const int VersionMajor8 = 0x8;
		internal const int VersionMajor7 = 0x07;
		/// <summary>
		/// Repeats the value of VersionMajor10.
		/// </summary>
		internal const int VersionMajor10Alt = 0xA;
		internal const int VersionMajor11 = 0xB;
		internal const int ErrorMode0 = 0x0;
		internal const int ErrorMode1 = 0x1;
		internal const int DescribeMode1 = 0x1;
		internal const int DescribeMode2 = 0x2;
		internal const int RefreshMode1 = 0x0001;
		internal const int RefreshMode3 = 0x3;
		internal const int RefreshMode4 = 0x4;
		internal const int RefreshMode5 = 0x5;
		internal const int LobMode1 = 0x1;
		internal const int LobMode2 = 0x2;
		internal const int LobCharset0 = 0x00;
		internal const int LobCharset1 = 0x1;
		internal const int LobCharset2 = 0x2;
		internal const int LobDuration1 = 1;
		internal const int LobDuration2 = 2;
		internal const int LobDuration3 = 3;
		internal const int CacheOption1 = 0x1;
		internal const int ReleaseOption1 = 0x1;
		internal const int ReleaseOption2 = 2;
		/// <summary>
		/// Repeats the value of ReleaseOption2.
		/// </summary>
		internal const int ReleaseOption2Alt = 2;
		internal const int ReleaseOption4 = 0x04;
		internal const int ReleaseOption8 = 0x8;
		internal const int SessionFlag32768 = 0x8000;
		internal const int SessionFlag131072 = 0x20000;
		internal const int SessionFlag262144 = 0x40000;
		internal const int SessionFlag524288 = 0x80000;
		internal const int SessionFlag1048576 = 0x100000;
		internal const int SessionFlag8 = 0x8;
		internal const int NotificationFlag1 = 0x1;
		internal const int NotificationFlag2 = 0x2;
		internal const int NotificationFlag4 = 0x4;
		internal const int NotificationFlag8 = 0x8;
		internal const int NotificationFlag16 = 0x10;
		internal const int MagicValue25410 = 0x6342;
		internal const int OperationFlag1 = 0x1;
		internal const int OperationFlag2 = 0x2;
		internal const int OperationFlag4 = 0x4;
		internal const int OperationFlag8 = 0x8;
		/// <summary>
		/// A uint zero, so it can be compared with or assigned to uint fields without a cast.
		/// </summary>
		internal const uint UnsignedZero = 0x00000000;
		internal const int MinimumCount2 = 2;
		internal const int BufferSize1024 = 0x400;
		internal const int NumberLength22 = 22;
		internal const int MemoryFlag4 = 0x04;
		internal const int MemoryFlag8 = 0x08;
		/// <summary>
		/// The Version constants rise in the order listed, from 8000000 up to 19010000, so any two
		/// of them can be ordered with &lt; and &gt;. For example, Version92 - Version90 = 20000,
		/// while Version100 - Version92 = 980000.
		/// </summary>
		internal const int Version80 = 8000000;
		internal const int Version81 = 8010000;
		internal const int Version90 = 9000000;
		internal const int Version91 = 9010000;
		internal const int Version92 = 9020000;
		internal const int Version100 = 10000000;
		internal const int Version102 = 10020001;
		internal const int Version110 = 11000000;
		internal const int Version112 = 11020001;
		internal const int Version121 = 12010000;
		internal const int Version122 = 12020000;
		internal const int Version181 = 18010000;
		internal const int Version191 = 19010000;
		internal const int BindType0 = 0x0;
		internal const int BindType1 = 0x1;
		internal const int BindType2 = 0x2;
		internal const int BindType3 = 0x3;
		internal const int BindType4 = 0x4;
		internal const int BindType5 = 0x5;
		internal const int BindType8 = 0x8;
		internal const int BindType11 = 0xB;
		internal const int BindType12 = 0xC;
		internal const int BindType23 = 0x17;
		internal const int BindType24 = 0x18;
		internal const int BindType96 = 0x60;
		internal const int BindType97 = 0x61;
		internal const int BindType102 = 0x66;
		internal const int Timeout1000 = 0x3E8;
		/// <summary>
		/// Repeats the value of Timeout1000, written in decimal.
		/// </summary>
		internal const int Timeout1000Alt = 1000;
		internal const int CharsetIdUs7Ascii = 0x01;
		internal const int CharsetIdUtf8 = 0x367;
		internal const int CharsetIdAl32Utf8 = 0x369;
		internal const int CharsetIdAl16Utf16 = 2000;
		internal const int QueueOption1 = 0x1;
		internal const int QueueOption2 = 0x2;
		internal const int QueueOption3 = 0x3;
		internal const int QueueOption4 = 0x4;
		internal const int QueueOption5 = 0x5;
		internal const int SubscriptionAttribute389 = 0x185;
		internal const int SubscriptionOption1 = 0x1;
		internal const int SubscriptionOption29 = 0x1D;
		/// <summary>
		/// Several SubscriptionAttribute constants share their numbers with Attribute constants
		/// above; for instance, SubscriptionAttribute304 and Attribute304 are both 0x130, and
		/// SubscriptionAttribute390 and Attribute390 are both 0x186.
		/// </summary>
		internal const int SubscriptionAttribute304 = 0x130;
		internal const int SubscriptionAttribute305 = 0x131;
		internal const int SubscriptionAttribute390 = 0x186;
		internal const int SubscriptionAttribute391 = 0x187;
		internal const int SubscriptionAttribute392 = 0x188;
		internal const int SubscriptionAttribute393 = 0x189;
		internal const int SubscriptionAttribute394 = 0x18A;
		internal const int SubscriptionAttribute395 = 0x18B;
		internal const int SubscriptionAttribute396 = 0x18C;
		internal const int SubscriptionAttribute397 = 0x18D;
		internal const int SubscriptionAttribute398 = 0x18E;
		internal const int SubscriptionAttribute399 = 0x18F;
		internal const int SubscriptionAttribute425 = 0x1a9;
		internal const int SubscriptionAttribute400 = 0x190;
		internal const int SubscriptionValue0 = 0x0;
		internal const int SubscriptionAttribute401 = 0x191;
		internal const int SubscriptionProtocol0 = 0x0;
		internal const int SubscriptionProtocol1 = 0x1;
		internal const int SubscriptionProtocol2 = 0x2;
		internal const int SubscriptionProtocol3 = 0x3;
		internal const int SubscriptionProtocol4 = 0x4;
		internal const int SubscriptionProtocol5 = 0x5;
		internal const int SubscriptionProtocol6 = 0x6;
		internal const int SubscriptionAttribute402 = 0x192;
		internal const int SubscriptionPresentation0 = 0x0;
		internal const int SubscriptionPresentation1 = 0x1;
		internal const int SubscriptionAttribute403 = 0x193;
		internal const int SubscriptionAttribute404 = 0x194;
		internal const int SubscriptionAttribute438 = 0x1b6;
		internal const int SubscriptionAttribute439 = 0x1b7;
		internal const int SubscriptionAttribute440 = 0x1b8;
		internal const int SubscriptionAttribute469 = 0x1d5;
		internal const int SubscriptionAttribute462 = 0x1ce;
		internal const int SubscriptionAttribute472 = 0x1d8;
		internal const int SubscriptionAttribute463 = 0x1cf;
		internal const int SubscriptionNamespace1 = 0x01;
		internal const int SubscriptionType104 = 0x68;
		internal const int SubscriptionQos1 = 0x01;
		internal const int SubscriptionQos2 = 0x02;
		internal const int SubscriptionQos4 = 0x04;
		internal const int SubscriptionAttribute513 = 0x201;
		internal const int ChangeOperation0 = 0;
		internal const int ChangeOperation1 = 0x1;
		internal const int ChangeOperation2 = 0x2;
		internal const int ChangeOperation3 = 0x3;
		internal const int ChangeOperation4 = 0x4;
		internal const int ChangeOperation5 = 0x5;
		internal const int SubscriptionAttribute514 = 0x202;
		/// <summary>
		/// Shares its value with Attribute83 (0x53), and SubscriptionAttribute84 shares its value
		/// with Attribute84.
		/// </summary>
		internal const int SubscriptionAttribute83 = 0x53;
		internal const int SubscriptionAttribute84 = 0x54;
		internal const int SubscriptionAttribute496 = 0x1f0;
		internal const int SubscriptionAttribute497 = 0x1f1;
		internal const int SubscriptionAttribute498 = 0x1f2;
		#endregion
	
		/// <summary>
		/// Reverses indexes 0 to 3 of the array that BigEndianConverter.a returns for value, then
		/// builds a uint from index 0 with BigEndianConverter.b. Both GUID formatters call it on
		/// each 32-bit field before printing.
		/// </summary>
		internal static uint SwapUInt32(uint value) {
			byte[] _values = BigEndianConverter.a(value);
			Array.Reverse(_values, 0, 4);
			return BigEndianConverter.b(_values, 0);
		}
	
		/// <summary>
		/// The 16-bit counterpart of SwapUInt32: it reverses indexes 0 and 1 and rebuilds the value
		/// with BigEndianConverter.c.
		/// </summary>
		internal static ushort SwapUInt16(ushort value) {
			byte[] _values = BigEndianConverter.a(value);
			Array.Reverse(_values, 0, 2);
			return BigEndianConverter.c(_values, 0);
		}
		
		/// <summary>
		/// Encodes count bytes from index 0 of data with the standard base64 alphabet and adds no
		/// '=' padding. The offset is not a start index. It is a bit shift that treats the input as
		/// if -offset zero bits came before it. It must give a starting shift of 2, 4 or 6, and the
		/// callers here pass 0, -2 or -4. For example, bytes 0x4D, 0x61 with offset 0 give "TWE".
		/// </summary>
		internal static string EncodeBase64(byte[] data, int count, int offset) {
            String alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
            String result = String.Empty;
            // shift is how many low bits of the current byte are held back for the next character,
            // and it cycles 2, 4, 6. With offset -4 it starts at 6, so a 4-byte field gives 2 + 1
            // + 1 + 2 = 6 characters. With offset -2 it starts at 4, so a 2-byte field gives 1 + 2
            // = 3 characters.
            int shift = 2 - offset;
            // 0xFF means "no carry pending". A real carry is at most 0x3F, so the sentinel never
            // clashes with data.
            byte carry = 0xFF;
            for (int pos = 0; pos < count; pos++)
            {
                byte current = data[pos];
                // Takes the top (8 - shift) bits of the byte. Any pending carry already sits in
                // the high part of the same 6-bit slot, so the OR below fills in the rest of the
                // index. With shift 2 and byte 0x4D the result is 0x13, which is 19.
                byte index = (byte)(current >> shift);
                if (carry != 0xFF)
                {
                    index |= carry;
                }
                // index is always below 64 here: the top bits of the byte and the carry occupy
                // disjoint bits of a 6-bit value.
                result += alphabet[index].ToString();
                // Keeps the low shift bits and moves them up by (6 - shift), so the next byte's
                // top bits complete the index. With shift 2 and byte 0x4D, 0x4D & 0x03 = 1, which
                // shifted left by 4 gives 16. The next byte 0x61 at shift 4 then gives 6 | 16 =
                // 22, which is 'W'.
                carry = (byte)((current & (0xFF >> (8 - shift))) << (6 - shift));
                // At shift 6 the six bits left over make a complete character. It is written at
                // once, and the cycle restarts at shift 2 with no carry, so every 3 bytes (at
                // offset 0) give exactly 4 characters.
                if (shift == 6)
                {
                    result += alphabet[carry].ToString();
                    carry = 0xFF;
                    shift = 2;
                }
                else
                    shift += 2;
            }
            // When the input ends partway through a group, the leftover bits are written as one
            // more character whose low bits are zero. No '=' follows, so 2 bytes at offset 0 give
            // 3 characters and 1 byte gives 2. Empty input (count 0) returns an empty string.
            if (carry != 0xFF)
                result += alphabet[carry].ToString();
            return result;
        }

		/// <summary>
		/// Prints a GuidStruct as 18 characters in one of two shapes. With a zero High it gives
		/// Low, Sequence and Mid as 8, 4 and 4 hex digits joined by dots. With a non-zero High it
		/// gives 6 + 3 + 6 + 3 base64 characters. The Padding field is never printed.
		/// </summary>
		internal static string FormatGuid(IdFormatter.GuidStruct guid) {
			String _value = String.Empty;
			// The choice rests on High alone, whatever the other fields hold. Example: swapped
			// values Low 0x1A2B3C4D, Sequence 0x0005 and Mid 0x00FF print as 1A2B3C4D.0005.00FF.
			if (guid.High == 0) {
				// The fields hold the reader's byte-swapped values, as in FormatRawGuid, so each is
				// swapped back before printing. The int cast makes X8 format the 32-bit pattern.
				_value += ((int)IdFormatter.SwapUInt32(guid.Low)).ToString("X8") + "." + IdFormatter.SwapUInt16(guid.Sequence).ToString("X4") + "." + IdFormatter.SwapUInt16(guid.Mid).ToString("X4");
			}
			else {

				// p is a uint even for the 16-bit fields, so those are narrowed back to 2 bytes
				// before conversion.
				uint p = 0;
				
				// High is 32 bits wide, so offset -4 pads it to 36 bits and it yields 6
				// characters.
				p = IdFormatter.SwapUInt32(guid.High);
				_value += IdFormatter.EncodeBase64(BigEndianConverter.a(p), 4, -4);

				// Mid is 16 bits wide, so offset -2 pads it to 18 bits and it yields 3 characters.
				p = IdFormatter.SwapUInt16(guid.Mid);
				_value += IdFormatter.EncodeBase64(BigEndianConverter.a((ushort) p), 2, -2);

				// The output order follows the struct's own field order, High, Mid, Low, Sequence,
				// skipping Padding.
				p = IdFormatter.SwapUInt32(guid.Low);
				_value += IdFormatter.EncodeBase64(BigEndianConverter.a(p), 4, -4);

				p = IdFormatter.SwapUInt16(guid.Sequence);
				_value += IdFormatter.EncodeBase64(BigEndianConverter.a((ushort) p), 2, -2);
			}
			return _value;
		}
		
		/// <summary>
		/// Encodes the first length - 1 bytes of data at offset 0 and puts '*' in front. The byte
		/// at index length - 1 is not encoded. A length of 0 or 1 gives just "*", and a length of 4
		/// gives '*' followed by 4 characters for 3 bytes.
		/// </summary>
		internal static string FormatPrefixed(byte[] data, int length) {
            return "*" + IdFormatter.EncodeBase64(data, length - 1, 0);
		}
	
		/// <summary>
		/// The counterpart of FormatGuid for the packed wire layout. In the hex branch each field
		/// is byte-swapped before printing, as in FormatGuid, and so is each field in the base64
		/// branch.
		/// </summary>
		internal static string FormatRawGuid(IdFormatter.RawGuid guid) {
			String _value = String.Empty;
			// As in FormatGuid, only High picks the shape; the Tag byte never affects the text.
			if (guid.High == 0) {
				_value += ((int)IdFormatter.SwapUInt32(guid.Low)).ToString("X8") + "." + IdFormatter.SwapUInt16(guid.Sequence).ToString("X4") + "." + IdFormatter.SwapUInt16(guid.Mid).ToString("X4");
			}
			else {

				// One expression builds the same 6 + 3 + 6 + 3 character string, in the order
				// High, Mid, Low, Sequence, that FormatGuid builds with its temporary variable.
				_value = IdFormatter.EncodeBase64(BigEndianConverter.a(IdFormatter.SwapUInt32(guid.High)), 4, -4) + IdFormatter.EncodeBase64(BigEndianConverter.a(IdFormatter.SwapUInt16(guid.Mid)), 2, -2) + IdFormatter.EncodeBase64(BigEndianConverter.a(IdFormatter.SwapUInt32(guid.Low)), 4, -4) + IdFormatter.EncodeBase64(BigEndianConverter.a(IdFormatter.SwapUInt16(guid.Sequence)), 2, -2);
			}
			return _value;
		}
		#pragma warning restore

		/// <summary>
		/// With Pack = 1 the fields follow each other with no gaps: Tag at byte 0, High at 1, Mid
		/// at 5, Low at 7 and Sequence at 11, 13 bytes in all. Its multi-byte fields therefore sit
		/// at odd offsets, unlike those in GuidStruct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct RawGuid {
			public byte Tag;
			public uint High;
			public ushort Mid;
			public uint Low;
			public ushort Sequence;
	
			/// <summary>
			/// C# before version 10 allows no parameterless struct constructor. The argument is
			/// ignored, and the result equals default(RawGuid).
			/// </summary>
			public RawGuid(int unused) {
				this.Tag = 0;
				this.High = 0;
				this.Mid = 0;
				this.Low = 0;
				this.Sequence = 0;
			}
		}
	
		/// <summary>
		/// Packed layout: Id at 0, Flags at 4, then the 14-byte GuidStruct at 8, 22 bytes in all.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct RequestInfo {
			public int Id;
			public int Flags;
			public GuidStruct Guid;
	
			public RequestInfo(int unused) {
				this.Id = 0;
				this.Flags = 0;
                // new GuidStruct() zeroes every field, giving the same result as GuidStruct(0).
                this.Guid = new GuidStruct();
			}
		}

		/// <summary>
		/// Packed layout of 14 bytes: High at 0, Mid at 4, Padding at 6, Low at 8 and Sequence at
		/// 12. Unlike RawGuid it has no Tag byte, and Padding pushes Low to offset 8 instead of 7.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct GuidStruct {
			public uint High;
			public ushort Mid;
			/// <summary>
			/// FormatGuid does not read this field; it only takes up the two bytes between Mid and
			/// Low.
			/// </summary>
			public ushort Padding;
			public uint Low;
			public ushort Sequence;
	
			/// <summary>
			/// The argument is ignored; every field, Padding included, is set to zero.
			/// </summary>
			public GuidStruct(int unused) {
				this.High = 0;
				this.Mid = 0;
				this.Padding = 0;
				this.Low = 0;
				this.Sequence = 0;
			}
		}
	
		/// <summary>
		/// Id at 0, Size at 4 and Pointer at 8. The total is 12 bytes in a 32-bit process and 16 in
		/// a 64-bit one, because IntPtr follows the process pointer size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct HandleInfo {
			public int Id;
			public int Size;
			public IntPtr Pointer;
	
			public HandleInfo(int unused) {
				this.Id = 0;
				this.Size = 0;
				this.Pointer = IntPtr.Zero;
			}
		}
	
		/// <summary>
		/// GCHandle is a value type, so copies of this struct share one handle value, and Free must
		/// be called only once among all the copies.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct PinnedBuffer {
			public IntPtr Pointer;
			public GCHandle Handle;
		}	
	}
}
