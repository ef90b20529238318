/*
 * Manages one client connection to an Oracle server over a byte stream. It picks a transport from
 * the protocol name, runs the connect, accept and redirect handshake, and can cycle through a list
 * of addresses until one succeeds. ReadPacketHeader reads each incoming packet into ReceiveBuffer
 * as an 8-byte header followed by the rest, leaving the packet's size in PendingBytes. SendBytes
 * writes straight to the stream, and any socket or I/O failure on a send or receive closes the
 * connection and surfaces as OracleException 3113. The static tables translate between numeric
 * charset ids, charset names and .NET code pages, and the encoding properties cache the Encoding
 * built from those ids.
 */
#pragma warning disable 109
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net.Sockets;
using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
	internal class OracleNetSession
	{
		/// <summary>
		/// Holds one whole incoming packet, header included; ReadPacketHeader rejects any packet
		/// whose declared length exceeds this array's length.
		/// </summary>
		public byte[] ReceiveBuffer;
		public byte[] SendBuffer;
		private int defaultSduSize;
		private int maxSduSize;
		/// <summary>
		/// Starts at the default SDU size and is reset to the server's accepted default SDU after
		/// each accept.
		/// </summary>
		public int CurrentSduSize;
		/// <summary>
		/// Counts the bytes of the current packet held in ReceiveBuffer. ReadPacketHeader sets it
		/// to the packet's full length, and it drops to 0 on accept, on a type-11 resend and when a
		/// read hits end of stream.
		/// </summary>
		public int PendingBytes;
		public bool IsLoggedOn;
		private OracleAuthSession sessionInfo;
		private Stream stream;
		/// <summary>
		/// Replaced on every connect and redirect; teardown paths dispose the stream first and then
		/// call Abort on this.
		/// </summary>
		private TimedConnector connector;
		private PacketStream packetStream;
		private int connectTimeout;
		private WalletCertificateValidator certificateValidator;
		private bool isOpen;
		private bool isBreakPending;
		private ushort serverCharsetId;
		private ushort clientCharsetId;
		private ushort clientNCharsetId;
		private bool isNCharUtf16;
		private ushort serverNCharsetId;
		private byte serverVersion;
		private byte protocolVersion;
		private byte serverTypeCode;
		private bool isFastAuth;
		private int sessionId;
		private int serialNumber;
		/// <summary>
		/// A four-byte array allocated once in the constructor and overwritten in place afterwards.
		/// </summary>
		private byte[] packetHeader;
		/// <summary>
		/// Persists across ConnectWithFailover calls, so a later call starts from the address that
		/// last succeeded, or from the one after the last failure.
		/// </summary>
		private int addressIndex;
		private Encoding serverEncoding = null;
		private Encoding clientEncoding = null;
		private Encoding clientNEncoding = null;
		private byte[] serverCapabilities = null;
		/// <summary>
		/// Fast authentication is offered only when local fallback is disabled; the value is fixed
		/// at construction.
		/// </summary>
		private bool isFastAuthAllowed = !OracleHelper.LocalFallbackEnabled;
		/// <summary>
		/// Two biased values: 20 plus an hour count and 60 plus a minute count. The initial 20/60
		/// pair is the zero offset, which ParseServerCapabilities also restores when it gets no
		/// usable data.
		/// </summary>
		private byte[] sizeLimits = new byte[]
		{
			20,
			0x3c
		};
		/// <summary>
		/// Each buffer is sized as the larger of the configured packet buffer size and an SDU
		/// limit: the receive buffer against the maximum, the send buffer against the default. For
		/// example, with a configured size below both, ReceiveBuffer gets maxBufferSize bytes and
		/// SendBuffer gets effectiveBufferSize bytes. The packet header stays all zeros until
		/// ResetPacketHeader or ApplyPacketHeader fills it.
		/// </summary>
		public OracleNetSession()
		{
			packetHeader = new byte[4];
			defaultSduSize = OracleHelper.effectiveBufferSize;
			maxSduSize = OracleHelper.maxBufferSize;
			CurrentSduSize = defaultSduSize;
			if (OracleHelper.packetBufferSizeValue > maxSduSize)
			{
				ReceiveBuffer = new byte[OracleHelper.packetBufferSizeValue];
			}
			else
			{
				ReceiveBuffer = new byte[OracleHelper.maxBufferSize];
			}
			if (OracleHelper.packetBufferSizeValue > defaultSduSize)
			{
				SendBuffer = new byte[OracleHelper.packetBufferSizeValue];
			}
			else
			{
				SendBuffer = new byte[OracleHelper.effectiveBufferSize];
			}
			packetStream = new PacketStream(this);
			sessionInfo = new OracleAuthSession(this);
		}
		/// <summary>
		/// Chooses the transport from the protocol name, compared case-sensitively. "SSH" gives a
		/// raw socket built from the SSH options, "TCPS" or "SSL" a TLS connection, and null, empty
		/// or "TCP" a plain TCP connection; anything else throws ORA-12538.
		/// </summary>
		private TimedConnector CreateConnector(string protocol, SshOptions sshOptions, SslOptions sslOptions, string connectionInfo)
		{
			TimedConnector result;
			if (protocol == "SSH")
			{
				result = new RawSocketConnection(sshOptions);
			}
			else if (protocol == "TCPS" || protocol == "SSL")
			{
				// The certificate validator is built once and then reused on later calls, such as
				// the reconnect after a redirect or the next failover address.
				if (certificateValidator == null)
				{
					certificateValidator = WalletCertificateValidator.Create(sslOptions, connectionInfo);
				}
				result = new SslConnection(certificateValidator);
			}
			else if (protocol == null || protocol == "" || protocol == "TCP")
			{
				// Dropping the validator on plain TCP means a later TLS attempt builds a fresh one
				// from that attempt's options.
				certificateValidator = null;
				result = new TcpConnection();
			}
			else
			{
				throw new OracleException(12538, ErrorMessages.GetString("ORA12538"));
			}
			// connectTimeout is kept in seconds and the connector takes milliseconds, so 15
			// becomes 15000.
			result.SetStatus(connectTimeout * 1000);
			return result;
		}
		/// <summary>
		/// Maps a charset id to a .NET code page number; ids not listed return 0. Several ids share
		/// a code page, so GetCharsetIdFromEncoding cannot give every id back: 0x5 and 0x5a both
		/// yield 37, but 37 maps back only to 5. A round trip that works: 0xb2 (178) gives 1252,
		/// and 1252 gives 178.
		/// </summary>
		internal static int GetCodePageFromCharsetId(ushort charsetId)
		{
			switch (charsetId)
			{
				case (ushort)0x1:
					return 20127;
				case (ushort)0x4:
					return 437;
				case (ushort)0x5:
					return 37;
				case (ushort)0x6:
					return 500;
				case (ushort)0x7:
					return 1140;
				case (ushort)0x8:
					return 20285;
				case (ushort)0x9:
					return 1146;
				case (ushort)0xa:
					return 850;
				case (ushort)0xb:
					return 20106;
				case (ushort)0xf:
					return 20107;
				case (ushort)0x1b:
					return 1148;
				case (ushort)0x1c:
					return 858;
				case (ushort)0x1f:
					return 28591;
				case (ushort)0x20:
					return 28592;
				case (ushort)0x21:
					return 28593;
				case (ushort)0x22:
					return 28594;
				case (ushort)0x23:
					return 28595;
				case (ushort)0x24:
					return 28596;
				case (ushort)0x25:
					return 28597;
				case (ushort)0x26:
					return 38598;
				case (ushort)0x27:
					return 28599;
				case (ushort)0x29:
					return 874;
				case (ushort)0x2d:
					return 1258;
				case (ushort)0x2e:
					return 28605;
				case (ushort)0x2f:
					return 28603;
				case (ushort)0x33:
					return 21866;
				case (ushort)0x46:
					return 20420;
				case (ushort)0x5a:
					return 37;
				case (ushort)0x5b:
					return 500;
				case (ushort)0x5c:
					return 20424;
				case (ushort)0x5d:
					return 1026;
				case (ushort)0x5e:
					return 20871;
				case (ushort)0x5f:
					return 20284;
				case (ushort)0x61:
					return 1140;
				case (ushort)0x62:
					return 1145;
				case (ushort)0x63:
					return 1148;
				case (ushort)0x65:
					return 20924;
				case (ushort)0x96:
					return 852;
				case (ushort)0x98:
					return 866;
				case (ushort)0x9a:
					return 862;
				case (ushort)0x9b:
					return 855;
				case (ushort)0x9c:
					return 857;
				case (ushort)0xa0:
					return 860;
				case (ushort)0xa1:
					return 861;
				case (ushort)0xaa:
					return 1250;
				case (ushort)0xab:
					return 1251;
				case (ushort)0xae:
					return 1253;
				case (ushort)0xaf:
					return 1255;
				case (ushort)0xb1:
					return 1254;
				case (ushort)0xb2:
					return 1252;
				case (ushort)0xb3:
					return 1257;
				case (ushort)0xb4:
					return 20273;
				case (ushort)0xb5:
					return 20280;
				case (ushort)0xb6:
					return 20277;
				case (ushort)0xb7:
					return 20278;
				case (ushort)0xb8:
					return 870;
				case (ushort)0xba:
					return 20297;
				case (ushort)0xbd:
					return 1141;
				case (ushort)0xbe:
					return 865;
				case (ushort)0xc4:
					return 20866;
				case (ushort)0xc6:
					return 1142;
				case (ushort)0xc7:
					return 1143;
				case (ushort)0xc8:
					return 1144;
				case (ushort)0xcc:
					return 20108;
				case (ushort)0xcd:
					return 20108;
				case (ushort)0xcf:
					return 20106;
				case (ushort)0xd0:
					return 1147;
				case (ushort)0x12d:
					return 870;
				case (ushort)0x138:
					return 1026;
				case (ushort)0x13b:
					return 20424;
				case (ushort)0x13c:
					return 870;
				case (ushort)0x140:
					return 20420;
				case (ushort)0x147:
					return 20423;
				case (ushort)0x33d:
					return 51932;
				case (ushort)0x33e:
					return 51932;
				case (ushort)0x33f:
					return 51932;
				case (ushort)0x340:
					return 932;
				case (ushort)0x342:
					return 932;
				case (ushort)0x345:
					return 51932;
				case (ushort)0x346:
					return 932;
				case (ushort)0x348:
					return 51949;
				case (ushort)0x230:
					return 1256;
				case (ushort)0x186:
					return 863;
				case (ushort)0x15f:
					return 10000;
				case (ushort)0x160:
					return 10000;
				case (ushort)0x181:
					return 869;
				case (ushort)0x352:
					return 936;
				case (ushort)0x354:
					return 936;
				case (ushort)0x356:
					return 54936;
				case (ushort)0x34e:
					return 51949;
				case (ushort)0x361:
					return 950;
				case (ushort)0x363:
					return 950;
				case (ushort)0x364:
					return 950;
				case (ushort)0x366:
					return 65001;
				case (ushort)0x367:
					return 65001;
				case (ushort)0x368:
					return 65001;
				case (ushort)0x369:
					return 65001;
				case (ushort)0x3e8:
					return 1200;
				case (ushort)0x7d0:
					return 1201;
			}
			return 0;
		}
		/// <summary>
		/// Derives the charset id from the process's default encoding; returns 0 when that code
		/// page is not in the table.
		/// </summary>
		internal static ushort GetDefaultCharsetId()
		{
			return GetCharsetIdFromEncoding(Encoding.Default);
		}
		/// <summary>
		/// The reverse table, keyed on encoding.CodePage; code pages it doesn't list return 0. A
		/// null encoding throws when CodePage is read.
		/// </summary>
		internal static ushort GetCharsetIdFromEncoding(Encoding encoding)
		{
			switch (encoding.CodePage)
			{
				case 1256:
					return 560;
				case 1250:
					return 170;
				case 1251:
					return 171;
				case 1252:
					return 178;
				case 1253:
					return 174;
				case 1254:
					return 177;
				case 1255:
					return 175;
				case 1257:
					return 179;
				case 1258:
					return 45;
				case 923:
					return 172;
				case 921:
					return 176;
				case 949:
					return 846;
				case 932:
					return 832;
				case 936:
					return 852;
				case 950:
					return 867;
				case 20127:
					return 1;
				case 437:
					return 4;
				case 37:
					return 5;
				case 500:
					return 6;
				case 1140:
					return 7;
				case 20285:
					return 8;
				case 1146:
					return 9;
				case 850:
					return 10;
				case 20106:
					return 11;
				case 20107:
					return 15;
				case 1148:
					return 27;
				case 858:
					return 28;
				case 28591:
					return 31;
				case 28592:
					return 32;
				case 28593:
					return 33;
				case 28594:
					return 34;
				case 28595:
					return 35;
				case 28596:
					return 36;
				case 28597:
					return 37;
				case 38598:
					return 38;
				case 28599:
					return 39;
				case 874:
					return 41;
				case 28605:
					return 46;
				case 28603:
					return 47;
				case 21866:
					return 51;
				case 20420:
					return 70;
				case 20424:
					return 92;
				case 1026:
					return 93;
				case 20871:
					return 94;
				case 20284:
					return 95;
				case 1145:
					return 98;
				case 20924:
					return 101;
				case 852:
					return 150;
				case 866:
					return 152;
				case 862:
					return 154;
				case 855:
					return 155;
				case 857:
					return 156;
				case 860:
					return 160;
				case 861:
					return 161;
				case 20273:
					return 180;
				case 20280:
					return 181;
				case 20277:
					return 182;
				case 20278:
					return 183;
				case 870:
					return 184;
				case 20297:
					return 186;
				case 1141:
					return 189;
				case 865:
					return 190;
				case 20866:
					return 196;
				case 1142:
					return 198;
				case 1143:
					return 199;
				case 1144:
					return 200;
				case 20108:
					return 204;
				case 1147:
					return 208;
				case 20423:
					return 327;
				case 51932:
					return 829;
				case 51949:
					return 840;
				case 863:
					return 390;
				case 10000:
					return 351;
				case 869:
					return 385;
				case 54936:
					return 854;
				case 65001:
					return 871;
				case 1200:
					return 1000;
				case 1201:
					return 2000;
			}
			return 0;
		}
		/// <summary>
		/// Looks up a charset id by exact, case-sensitive name. Unknown names return 0, the same
		/// value as "DEFAULT", so a caller cannot tell them apart. Some names share an id:
		/// "UNICODE_1" and "AL24UTFFSS" both give 870, and "UTF8" and "UNICODE_2" both give 871.
		/// </summary>
		internal static short GetCharsetIdByName(string name)
		{
			switch (name)
			{
				case "DEFAULT":
					return 0;
				case "ASCII":
					return 1;
				case "ISO_LATIN_1":
					return 31;
				case "UNICODE_1":
					return 870;
				case "US7ASCII":
					return 1;
				case "WE8DEC":
					return 2;
				case "WE8HP":
					return 3;
				case "US8PC437":
					return 4;
				case "WE8EBCDIC37":
					return 5;
				case "WE8EBCDIC500":
					return 6;
				case "WE8EBCDIC285":
					return 8;
				case "WE8PC850":
					return 10;
				case "D7DEC":
					return 11;
				case "F7DEC":
					return 12;
				case "S7DEC":
					return 13;
				case "E7DEC":
					return 14;
				case "SF7ASCII":
					return 15;
				case "NDK7DEC":
					return 16;
				case "I7DEC":
					return 17;
				case "NL7DEC":
					return 18;
				case "CH7DEC":
					return 19;
				case "YUG7ASCII":
					return 20;
				case "SF7DEC":
					return 21;
				case "TR7DEC":
					return 22;
				case "IW7IS960":
					return 23;
				case "IN8ISCII":
					return 25;
				case "WE8ISO8859P1":
					return 31;
				case "EE8ISO8859P2":
					return 32;
				case "SE8ISO8859P3":
					return 33;
				case "NEE8ISO8859P4":
					return 34;
				case "CL8ISO8859P5":
					return 35;
				case "AR8ISO8859P6":
					return 36;
				case "EL8ISO8859P7":
					return 37;
				case "IW8ISO8859P8":
					return 38;
				case "WE8ISO8859P9":
					return 39;
				case "NE8ISO8859P10":
					return 40;
				case "TH8TISASCII":
					return 41;
				case "TH8TISEBCDIC":
					return 42;
				case "BN8BSCII":
					return 43;
				case "VN8VN3":
					return 44;
				case "VN8MSWIN1258":
					return 45;
				case "WE8ISO8859P15":
					return 46;
				case "BLT8ISO8859P13":
					return 47;
				case "CEL8ISO8859P14":
					return 48;
				case "CL8ISOIR111":
					return 49;
				case "WE8NEXTSTEP":
					return 50;
				case "AR8ASMO708PLUS":
					return 61;
				case "AR8EBCDICX":
					return 70;
				case "AR8XBASIC":
					return 72;
				case "EL8DEC":
					return 81;
				case "TR8DEC":
					return 82;
				case "WE8EBCDIC37C":
					return 90;
				case "WE8EBCDIC500C":
					return 91;
				case "IW8EBCDIC424":
					return 92;
				case "TR8EBCDIC1026":
					return 93;
				case "WE8EBCDIC871":
					return 94;
				case "WE8EBCDIC284":
					return 95;
				case "WE8EBCDIC1047":
					return 96;
				case "EEC8EUROASCI":
					return 110;
				case "EEC8EUROPA3":
					return 113;
				case "LA8PASSPORT":
					return 114;
				case "BG8PC437S":
					return 140;
				case "EE8PC852":
					return 150;
				case "RU8PC866":
					return 152;
				case "RU8BESTA":
					return 153;
				case "IW8PC1507":
					return 154;
				case "RU8PC855":
					return 155;
				case "TR8PC857":
					return 156;
				case "CL8MACCYRILLIC":
					return 158;
				case "CL8MACCYRILLICS":
					return 159;
				case "WE8PC860":
					return 160;
				case "IS8PC861":
					return 161;
				case "EE8MACCES":
					return 162;
				case "EE8MACCROATIANS":
					return 163;
				case "TR8MACTURKISHS":
					return 164;
				case "IS8MACICELANDICS":
					return 165;
				case "EL8MACGREEKS":
					return 166;
				case "IW8MACHEBREWS":
					return 167;
				case "EE8MSWIN1250":
					return 170;
				case "CL8MSWIN1251":
					return 171;
				case "ET8MSWIN923":
					return 172;
				case "BG8MSWIN":
					return 173;
				case "EL8MSWIN1253":
					return 174;
				case "IW8MSWIN1255":
					return 175;
				case "LT8MSWIN921":
					return 176;
				case "TR8MSWIN1254":
					return 177;
				case "WE8MSWIN1252":
					return 178;
				case "BLT8MSWIN1257":
					return 179;
				case "D8EBCDIC273":
					return 180;
				case "I8EBCDIC280":
					return 181;
				case "DK8EBCDIC277":
					return 182;
				case "S8EBCDIC278":
					return 183;
				case "EE8EBCDIC870":
					return 184;
				case "CL8EBCDIC1025":
					return 185;
				case "F8EBCDIC297":
					return 186;
				case "IW8EBCDIC1086":
					return 187;
				case "CL8EBCDIC1025X":
					return 188;
				case "N8PC865":
					return 190;
				case "BLT8CP921":
					return 191;
				case "LV8PC1117":
					return 192;
				case "LV8PC8LR":
					return 193;
				case "BLT8EBCDIC1112":
					return 194;
				case "LV8RST104090":
					return 195;
				case "CL8KOI8R":
					return 196;
				case "BLT8PC775":
					return 197;
				case "F7SIEMENS9780X":
					return 201;
				case "E7SIEMENS9780X":
					return 202;
				case "S7SIEMENS9780X":
					return 203;
				case "DK7SIEMENS9780X":
					return 204;
				case "N7SIEMENS9780X":
					return 205;
				case "I7SIEMENS9780X":
					return 206;
				case "D7SIEMENS9780X":
					return 207;
				case "WE8GCOS7":
					return 210;
				case "EL8GCOS7":
					return 211;
				case "US8BS2000":
					return 221;
				case "D8BS2000":
					return 222;
				case "F8BS2000":
					return 223;
				case "E8BS2000":
					return 224;
				case "DK8BS2000":
					return 225;
				case "S8BS2000":
					return 226;
				case "WE8BS2000":
					return 231;
				case "CL8BS2000":
					return 235;
				case "WE8BS2000L5":
					return 239;
				case "WE8DG":
					return 241;
				case "WE8NCR4970":
					return 251;
				case "WE8ROMAN8":
					return 261;
				case "EE8MACCE":
					return 262;
				case "EE8MACCROATIAN":
					return 263;
				case "TR8MACTURKISH":
					return 264;
				case "IS8MACICELANDIC":
					return 265;
				case "EL8MACGREEK":
					return 266;
				case "IW8MACHEBREW":
					return 267;
				case "US8ICL":
					return 277;
				case "WE8ICL":
					return 278;
				case "WE8ISOICLUK":
					return 279;
				case "WE8MACROMAN8":
					return 351;
				case "WE8MACROMAN8S":
					return 352;
				case "TH8MACTHAI":
					return 353;
				case "TH8MACTHAIS":
					return 354;
				case "HU8CWI2":
					return 368;
				case "EL8PC437S":
					return 380;
				case "EL8EBCDIC875":
					return 381;
				case "EL8PC737":
					return 382;
				case "LT8PC772":
					return 383;
				case "LT8PC774":
					return 384;
				case "EL8PC869":
					return 385;
				case "EL8PC851":
					return 386;
				case "CDN8PC863":
					return 390;
				case "HU8ABMOD":
					return 401;
				case "AR8ASMO8X":
					return 500;
				case "AR8NAFITHA711T":
					return 504;
				case "AR8SAKHR707T":
					return 505;
				case "AR8MUSSAD768T":
					return 506;
				case "AR8ADOS710T":
					return 507;
				case "AR8ADOS720T":
					return 508;
				case "AR8APTEC715T":
					return 509;
				case "AR8NAFITHA721T":
					return 511;
				case "AR8HPARABIC8T":
					return 514;
				case "AR8NAFITHA711":
					return 554;
				case "AR8SAKHR707":
					return 555;
				case "AR8MUSSAD768":
					return 556;
				case "AR8ADOS710":
					return 557;
				case "AR8ADOS720":
					return 558;
				case "AR8APTEC715":
					return 559;
				case "AR8MSAWIN":
					return 560;
				case "AR8NAFITHA721":
					return 561;
				case "AR8SAKHR706":
					return 563;
				case "AR8ARABICMAC":
					return 565;
				case "AR8ARABICMACS":
					return 566;
				case "AR8ARABICMACT":
					return 567;
				case "LA8ISO6937":
					return 590;
				case "US8NOOP":
					return 797;
				case "WE8DECTST":
					return 798;
				case "JA16VMS":
					return 829;
				case "JA16EUC":
					return 830;
				case "JA16EUCYEN":
					return 831;
				case "JA16SJIS":
					return 832;
				case "JA16DBCS":
					return 833;
				case "JA16SJISYEN":
					return 834;
				case "JA16EBCDIC930":
					return 835;
				case "JA16MACSJIS":
					return 836;
				case "JA16EUCTILDE":
					return 837;
				case "JA16SJISTILDE":
					return 838;
				case "KO16KSC5601":
					return 840;
				case "KO16DBCS":
					return 842;
				case "KO16KSCCS":
					return 845;
				case "KO16MSWIN949":
					return 846;
				case "ZHS16CGB231280":
					return 850;
				case "ZHS16MACCGB231280":
					return 851;
				case "ZHS16GBK":
					return 852;
				case "ZHS16DBCS":
					return 853;
				case "ZHS32GB18030":
					return 854;
				case "ZHS16MSWIN936":
					return 854;
				case "ZHT32EUC":
					return 860;
				case "ZHT32SOPS":
					return 861;
				case "ZHT16DBT":
					return 862;
				case "ZHT32TRIS":
					return 863;
				case "ZHT16DBCS":
					return 864;
				case "ZHT16BIG5":
					return 865;
				case "ZHT16CCDC":
					return 866;
				case "ZHT16MSWIN950":
					return 867;
				case "AL24UTFFSS":
					return 870;
				case "UTF8":
					return 871;
				case "UTFE":
					return 872;
				case "AL32UTF8":
					return 873;
				case "KO16TSTSET":
					return 996;
				case "JA16TSTSET2":
					return 997;
				case "JA16TSTSET":
					return 998;
				case "US16TSTFIXED":
					return 1001;
				case "JA16EUCFIXED":
					return 1830;
				case "JA16SJISFIXED":
					return 1832;
				case "JA16DBCSFIXED":
					return 1833;
				case "KO16KSC5601FIXED":
					return 1840;
				case "KO16DBCSFIXED":
					return 1842;
				case "ZHS16CGB231280FIXED":
					return 1850;
				case "ZHS16GBKFIXED":
					return 1852;
				case "ZHS16DBCSFIXED":
					return 1853;
				case "ZHT32EUCFIXED":
					return 1860;
				case "ZHT32TRISFIXED":
					return 1863;
				case "ZHT16DBCSFIXED":
					return 1864;
				case "ZHT16BIG5FIXED":
					return 1865;
				case "AL16UTF16":
					return 2000;
				case "AL16UTF16LE":
					return 2002;
				case "UNICODE_2":
					return 871;
			}
			return 0;
		}
		/// <summary>
		/// Splits on every comma, with no trimming and no quote handling, and always yields one
		/// more part than there are commas. "a,,b" gives "a", "" and "b", and an empty string gives
		/// one empty part. A null text throws at the Length access.
		/// </summary>
		private string[] SplitList(string text)
		{
			List<string> parts = new List<string>();
			int length = text.Length;
			int index;
			int start;
			for (index = 0, start = 0; index < length; index++)
			{
				if (text[index] == ',')
				{
					parts.Add(text.Substring(start, index - start));
					start = index + 1;
				}
			}
			parts.Add(text.Substring(start, index - start));
			return parts.ToArray();
		}
		/// <summary>
		/// Restores the header bytes to 0, 0, 0, 1.
		/// </summary>
		public void ResetPacketHeader()
		{
			packetHeader[0] = 0;
			packetHeader[1] = 0;
			packetHeader[2] = 0;
			packetHeader[3] = 1;
		}
		/// <summary>
		/// Returns the live array, not a copy, so a caller that writes into it changes the
		/// session's header.
		/// </summary>
		public byte[] GetPacketHeader()
		{
			return packetHeader;
		}
		/// <summary>
		/// Copies the first four bytes of header, which must hold at least four, into the stored
		/// header. It then passes the same array to both cipher components, so their type flags
		/// follow the applied header.
		/// </summary>
		public void ApplyPacketHeader(byte[] header)
		{
			packetHeader[0] = header[0];
			packetHeader[1] = header[1];
			packetHeader[2] = header[2];
			packetHeader[3] = header[3];
			packetStream.CipherState.SetTypeFlags(header);
			packetStream.CipherWriter.SetTypeFlags(header);
		}
		/// <summary>
		/// Opens a transport to one address and loops through the handshake: send a connect packet,
		/// read one reply and act on its type. An accept (type 2) records the negotiated sizes and
		/// sequences, may run authentication, and returns. A redirect (type 5) changes the target
		/// and reconnects, and type 11 fetches the stream again and resends. Any type other than 2,
		/// 4, 5 or 11 ends with ORA-12561. On any exception the stream and connector are closed
		/// before the exception propagates.
		/// </summary>
		private void ConnectToAddress(string protocol, string host, int port, string sid, string serviceName, string instanceName, SshOptions sshOptions, SslOptions sslOptions, string connectionInfo, bool authOption)
		{
			connector = this.CreateConnector(protocol, sshOptions, sslOptions, connectionInfo);
			connector.Connect(connectTimeout * 1000, host, port);
			stream = connector.GetStream();
			isOpen = true;
			// The first-packet flag mirrors the global keep-alive setting and is passed into every
			// connect packet built below.
			sessionInfo.IsFirstPacket2 = OracleHelper.KeepAliveEnabled;
			try
			{
				RedirectResponse redirect = null;
				while (true)
				{
					ConnectPacket connectPacket;
					// A redirect that carries a non-empty connect tail is sent as is in the next
					// packet. Otherwise the packet is built from the current host, port, sid,
					// service and instance, which a redirect may have changed.
					if (redirect == null || redirect.ConnectTail == null || redirect.ConnectTail == "")
					{
						connectPacket = new ConnectPacket(this, sessionInfo.IsFirstPacket2, host, port, sid, serviceName, instanceName, connectionInfo);
					}
					else
					{
						connectPacket = new ConnectPacket(this, sessionInfo.IsFirstPacket2, redirect.ConnectTail);
					}
					connectPacket.SendPacket();
					byte packetType;
					this.ReadPacketHeader(out packetType);
					if (packetType == 2)
					{
						AcceptPacket accept = new AcceptPacket(this);
						accept.ReadHeader();
						// The server's accepted sizes replace the constructor's defaults; the
						// buffers are not resized here.
						defaultSduSize = accept.TransportDataUnit;
						maxSduSize = accept.MaxDataUnit;
						CurrentSduSize = defaultSduSize;
						this.SessionInfo.SendSequence = accept.Options;
						this.SessionInfo.ReceiveSequence2 = accept.Sdu;
						PendingBytes = 0;
						// Authentication runs only when bit 0 of the first flag byte is set, bit 2
						// of it is clear, and bit 3 of the second flag byte is clear. For example,
						// flags 1 and 0 authenticate, while 5 and 0, or 1 and 8, skip it and clear
						// the first-packet flag.
						if ((accept.ConnectFlags1 & 5) == 1 && (accept.ConnectFlags2 & 8) == 0)
						{
							sessionInfo.AuthLayer.SetOsAuthentication(authOption);
							sessionInfo.Authenticate();
						}
						else
						{
							sessionInfo.IsFirstPacket2 = false;
						}
						return;
					}
					else if (packetType == 4)
					{
						// If reading the refusal returns without throwing, the loop goes round and
						// sends another connect packet.
						new RefusePacket(this).ReadHeader();
					}
					else
					{
						if (packetType != 5)
						{
							if (packetType == 11)
							{
								// A type-11 reply fetches the stream again from the same connector
								// and discards the pending byte count before the next connect
								// packet.
								stream = connector.GetStream();
								PendingBytes = 0;
								continue;
							}
							break;
						}
						redirect = new RedirectResponse(this);
						redirect.ReadRedirectInfo();
						if (redirect.Host == null)
						{
							throw new OracleException(0, "Invalid redirect adress");
						}
						host = redirect.Host;
						port = redirect.Port;
						// A non-empty redirected sid clears the service name, and a non-empty
						// service name clears the sid. When both are present the service name wins
						// because it is checked last. When neither is present, the previous sid
						// and service name are kept.
						if ((redirect.Sid != null && redirect.Sid != "") || (redirect.ServiceName != null && redirect.ServiceName != ""))
						{
							if (redirect.Sid != null && redirect.Sid != "")
							{
								sid = redirect.Sid;
								serviceName = "";
							}
							if (redirect.ServiceName != null && redirect.ServiceName != "")
							{
								sid = "";
								serviceName = redirect.ServiceName;
							}
						}
						// The old transport is torn down before a new connector is made for the
						// redirected host and port, with the same protocol and options.
						isOpen = false;
						stream.Dispose();
						connector.Abort();
						connector = this.CreateConnector(protocol, sshOptions, sslOptions, connectionInfo);
						connector.Connect(connectTimeout * 1000, host, port);
						stream = connector.GetStream();
						isOpen = true;
					}
				}
				// Reached only through the break taken for an unexpected packet type.
				throw new OracleException(12561, ErrorMessages.GetString("ORA12561"));
			}
			catch
			{
				isOpen = false;
				stream.Dispose();
				connector.Abort();
				throw;
			}
		}
		/// <summary>
		/// Tries each address in turn, starting at addressIndex and wrapping around, until one
		/// connects or each has failed once. The lock serializes this with logoff and close. On
		/// success, addressIndex is left on the working address. An empty list makes exactly one
		/// attempt, at TCP localhost:1521 with sid "orcl", because the index wraps straight back to
		/// the start.
		/// </summary>
		public void ConnectWithFailover(List<ConnectionDetails> addresses, SshOptions sshOptions, SslOptions sslOptions, bool authOption)
		{
			lock (this)
			{
				if (addressIndex >= addresses.Count)
				{
					addressIndex = 0;
				}
				int startIndex = addressIndex;
				OracleException lastOracleError = null;
				OracleException lastNetworkError = null;
				Exception lastError = null;
				isOpen = false;
				do
				{
					string protocol;
					string host;
					string connectionInfo;
					if (addresses.Count == 0)
					{
						protocol = "TCP";
						host = "localhost";
						connectionInfo = null;
					}
					else
					{
						protocol = addresses[addressIndex].Part1;
						host = addresses[addressIndex].Part2;
						connectionInfo = addresses[addressIndex].Part7;
					}
					int port;
					if (addresses.Count == 0)
					{
						port = 1521;
					}
					else
					{
						// An empty port, or one that parses to 0, means 1521. Text that doesn't
						// parse throws at once, outside the per-address try, so the remaining
						// addresses are not tried.
						string portText = addresses[addressIndex].Part3;
						if (portText == "")
						{
							port = 1521;
						}
						else
						{
							try
							{
								port = int.Parse(portText);
								if (port == 0)
								{
									port = 1521;
								}
							}
							catch
							{
								throw new OracleException(0, "Invalid port: " + portText);
							}
						}
					}
					string sid;
					string serviceName;
					string instanceName;
					if (addresses.Count == 0)
					{
						sid = "orcl";
						serviceName = "";
						instanceName = "";
					}
					else
					{
						// Part5 supplies the sid, Part6 the service name and Part4 the instance
						// name.
						sid = addresses[addressIndex].Part5;
						serviceName = addresses[addressIndex].Part6;
						instanceName = addresses[addressIndex].Part4;
					}
					try
					{
						this.ConnectToAddress(protocol, host, port, sid, serviceName, instanceName, sshOptions, sslOptions, connectionInfo, authOption);
						break;
					}
					catch (Exception ex)
					{
						// The index advances before the error is recorded, which keeps the
						// rotation moving; getting back to startIndex ends the loop.
						addressIndex++;
						if (addressIndex >= addresses.Count)
						{
							addressIndex = 0;
						}
						// Only the latest error of each kind is kept; later failures overwrite
						// earlier ones.
						if (ex is OracleException)
						{
							lastOracleError = ex as OracleException;
						}
						else if (ex is SocketException)
						{
							int errorCode = ((ex as SocketException).ErrorCode);
							// Selected socket error codes become specific Oracle error numbers.
							// Any other code yields a generic network error that carries the code,
							// the message and host:port.
							switch (errorCode)
							{
								case 10049:
								case 10061:
									lastNetworkError = new OracleException(12541, ErrorMessages.GetString("ORA12541"));
									break;
								case 10060:
									lastNetworkError = new OracleException(12170, ErrorMessages.GetString("ORA12170"));
									break;
								case 11001:
								case 11002:
									lastNetworkError = new OracleException(12545, ErrorMessages.GetString("ORA12545"));
									break;
								default:
									{
										string hostInfo = "\nHost = " + host + ":" + port.ToString();
										lastNetworkError = new OracleException(0, ErrorMessages.GetString("NETNetworkError") + ": " + errorCode.ToString() + " - " + ex.Message + hostInfo);
									}
									break;
							}
						}
						else
						{
							lastError = ex;
						}
					}
				}
				while (addressIndex != startIndex);
				// A missing or disconnected connector after the loop means every attempt failed.
				// The error thrown prefers the last Oracle error, then the last translated socket
				// error, then any other exception, and finally a generic network error.
				if (connector == null || !connector.IsConnected)
				{
					if (lastOracleError != null)
					{
						throw lastOracleError;
					}
					if (lastNetworkError != null)
					{
						throw lastNetworkError;
					}
					if (lastError != null)
					{
						throw lastError;
					}
					throw new OracleException(0, ErrorMessages.GetString("NETNetworkError"));
				}
			}
		}
		/// <summary>
		/// Sends a reset packet, then marks the session closed and releases the stream and
		/// connector whether or not the send succeeded. A failed send still propagates after this
		/// cleanup.
		/// </summary>
		public void LogOff()
		{
			lock (this)
			{
				try
				{
					new ResetPacket(this).SendPacket();
				}
				finally
				{
					isOpen = false;
					stream.Dispose();
					connector.Abort();
				}
			}
		}
		/// <summary>
		/// Shared teardown for send and receive failures. Monitor locks are reentrant, so calling
		/// this while LogOff or ConnectWithFailover holds the lock on the same thread does not
		/// block.
		/// </summary>
		private void CloseConnection()
		{
			lock (this)
			{
				isOpen = false;
				stream.Dispose();
				connector.Abort();
			}
		}
		/// <summary>
		/// Applies the command timeout to the connector, sends a marker packet with kind 1, and
		/// flags the session as logged on.
		/// </summary>
		public void StartSession(int timeout)
		{
			this.CommandTimeout = timeout;
			new MarkerPacket(1, this).SendPacket();
			IsLoggedOn = true;
		}
		/// <summary>
		/// Writes count bytes from the start of buffer. Socket and I/O errors close the connection
		/// and become ORA-03113; other exceptions pass through unchanged.
		/// </summary>
		public void SendBytes(byte[] buffer, int count)
		{
			try
			{
				stream.Write(buffer, 0, count);
			}
			catch (SocketException)
			{
				this.CloseConnection();
				throw new OracleException(3113, ErrorMessages.GetString("ORA03113"));
			}
			catch (IOException)
			{
				this.CloseConnection();
				throw new OracleException(3113, ErrorMessages.GetString("ORA03113"));
			}
		}
		/// <summary>
		/// Blocks until exactly count bytes are stored at offset, looping over partial reads. A
		/// read that returns 0 means the peer closed the stream, so the connection is closed and
		/// ORA-03113 is thrown. A count of 0 returns 0 without reading. The OracleException thrown
		/// inside the loop escapes the handlers below, which translate only socket and I/O errors.
		/// </summary>
		protected int ReceiveBytes(byte[] buffer, int offset, int count)
		{
			int total = 0;
			try
			{
				while (total < count)
				{
					int read = stream.Read(buffer, offset + total, count - total);
					if (read <= 0)
					{
						PendingBytes = 0;
						this.CloseConnection();
						throw new OracleException(3113, ErrorMessages.GetString("ORA03113"));
					}
					total += read;
				}
			}
			catch (SocketException)
			{
				this.CloseConnection();
				throw new OracleException(3113, ErrorMessages.GetString("ORA03113"));
			}
			catch (IOException)
			{
				this.CloseConnection();
				throw new OracleException(3113, ErrorMessages.GetString("ORA03113"));
			}
			return total;
		}
		/// <summary>
		/// Reads one complete packet into ReceiveBuffer: the first 8 bytes, then the rest. The
		/// length is big-endian in bytes 0 and 1, and the type is in byte 4. For example, bytes
		/// 0x01 0x00 give 256, so 248 more bytes are read and PendingBytes becomes 256. Types above
		/// 19, lengths beyond the buffer and lengths under 8 go to ThrowNetworkError with codes
		/// 204, 203 and 207.
		/// </summary>
		public void ReadPacketHeader(out byte packetType)
		{
			this.ReceiveBytes(ReceiveBuffer, 0, 8);
			int length = ReceiveBuffer[0];
			length <<= 8;
			length |= ReceiveBuffer[1];
			packetType = ReceiveBuffer[4];
			if (packetType > 19)
			{
				OracleHelper.ThrowNetworkError(204);
			}
			if (length > ReceiveBuffer.Length)
			{
				OracleHelper.ThrowNetworkError(203);
			}
			if (length < 8)
			{
				OracleHelper.ThrowNetworkError(207);
			}
			PendingBytes = this.ReceiveBytes(ReceiveBuffer, 8, length - 8) + 8;
			if (PendingBytes < 0)
			{
				PendingBytes = 0;
			}
		}
		/// <summary>
		/// Throws ORA-03114 once any teardown has cleared isOpen.
		/// </summary>
		public void EnsureOpen()
		{
			if (!isOpen)
			{
				throw new OracleException(3114, ErrorMessages.GetString("ORA03114"));
			}
		}
		public bool IsOpen
		{
			get
			{
				return isOpen;
			}
		}
		public PacketStream CommandContext
		{
			get
			{
				return packetStream;
			}
		}
		public bool IsBreakPending
		{
			get
			{
				return isBreakPending;
			}
			set
			{
				isBreakPending = value;
			}
		}
		public byte ServerVersion
		{
			get
			{
				return serverVersion;
			}
			set
			{
				serverVersion = value;
			}
		}
		public ushort ClientCharsetId
		{
			get
			{
				return clientCharsetId;
			}
			set
			{
				clientCharsetId = value;
				clientEncoding = null;
			}
		}
		/// <summary>
		/// Built on first read and cached until ClientCharsetId is set. From protocol version 13
		/// on, the client charset is ignored and id 2000 is used, which the table maps to code page
		/// 1201. Changing ProtocolVersion does not clear this cache, so the version must be set
		/// before the first read. A code page equal to the system default reuses Encoding.Default;
		/// any other comes from CharsetMapper.
		/// </summary>
		public Encoding ClientEncoding
		{
			get
			{
				if (clientEncoding == null)
				{
					int codePage;
					if (protocolVersion >= 13)
					{
						codePage = GetCodePageFromCharsetId(2000);
					}
					else
					{
						codePage = GetCodePageFromCharsetId(this.ClientCharsetId);
					}
					if (codePage == Encoding.Default.CodePage)
					{
						clientEncoding = Encoding.Default;
					}
					else
					{
						clientEncoding = CharsetMapper.a(codePage);
					}
				}
				return clientEncoding;
			}
		}
		public ushort ServerCharsetId
		{
			get
			{
				return serverCharsetId;
			}
			set
			{
				serverCharsetId = value;
			}
		}
		/// <summary>
		/// Cached on first read, and setting ServerCharsetId does not reset it, so the server
		/// charset must be set before anything reads this.
		/// </summary>
		public Encoding ServerEncoding
		{
			get
			{
				if (serverEncoding == null)
				{
					int codePage = GetCodePageFromCharsetId(serverCharsetId);
					if (codePage == Encoding.Default.CodePage)
					{
						serverEncoding = Encoding.Default;
					}
					else
					{
						serverEncoding = CharsetMapper.a(codePage);
					}
				}
				return serverEncoding;
			}
		}
		public ushort ClientNCharsetId
		{
			get
			{
				return clientNCharsetId;
			}
			// Id 1000 sets IsNCharUtf16 and stores the id that OracleHelper derives from
			// ServerNCharsetId instead of 1000, so ServerNCharsetId should be set first. Any other
			// value is stored as given and clears the flag. The cached encoding is dropped in both
			// cases.
			set
			{
				isNCharUtf16 = (value == 1000);
				if (isNCharUtf16)
				{
					clientNCharsetId = OracleHelper.GetUnicodeCharsetId(this.ServerNCharsetId);
				}
				else
				{
					clientNCharsetId = value;
				}
				clientNEncoding = null;
			}
		}
		public Encoding ClientNEncoding
		{
			get
			{
				if (clientNEncoding == null)
				{
					int codePage = GetCodePageFromCharsetId(this.ClientNCharsetId);
					if (codePage == Encoding.Default.CodePage)
					{
						clientNEncoding = Encoding.Default;
					}
					else
					{
						clientNEncoding = CharsetMapper.a(codePage);
					}
				}
				return clientNEncoding;
			}
		}
		/// <summary>
		/// Keeps the array and derives the two sizeLimits bytes from it; null or fewer than 6 bytes
		/// restores 20 and 60. If byte 2 has its top bit set, hours and minutes come from
		/// DataValueConverter starting at index 2. If byte 4 also has its top bit set, hours
		/// becomes byte 4 minus 181 and the minutes take the sign of the hours. For example, byte 4
		/// = 183 with 30 minutes gives limits 22 and 90, and hours -1 with 30 minutes gives 19 and
		/// 30.
		/// </summary>
		public void ParseServerCapabilities(byte[] capabilities)
		{
			serverCapabilities = capabilities;
			if (serverCapabilities != null && serverCapabilities.Length >= 6)
			{
				if ((serverCapabilities[2] & 128) != 0)
				{
					int hours;
					int minutes;
					DataValueConverter.ReadTimeZoneOffset(serverCapabilities, 2, out hours, out minutes);
					if ((serverCapabilities[4] & 128) != 0)
					{
						hours = serverCapabilities[4] - 181;
						if (minutes > 0 && hours < 0)
						{
							minutes = -minutes;
						}
						else if (minutes < 0 && hours >= 0)
						{
							minutes = -minutes;
						}
					}
					sizeLimits[0] = (byte)(hours + 20);
					sizeLimits[1] = (byte)(minutes + 0x3c);
				}
				else
				{
					// Without the top bit, byte 4 is rebased down by 40 and byte 5 is stored as
					// is: bytes 62 and 60 give 22 and 60.
					sizeLimits[0] = (byte)(serverCapabilities[4] - 0x3c + 20);
					sizeLimits[1] = (byte)(serverCapabilities[5] - 0x3c + 0x3c);
				}
			}
			else
			{
				sizeLimits[0] = 20;
				sizeLimits[1] = 0x3c;
			}
		}
		/// <summary>
		/// Returns the live array, so its values change in place whenever ParseServerCapabilities
		/// runs.
		/// </summary>
		public byte[] SizeLimits
		{
			get
			{
				return sizeLimits;
			}
		}
		public bool IsNCharUtf16
		{
			get
			{
				return isNCharUtf16;
			}
		}
		public ushort ServerNCharsetId
		{
			get
			{
				return serverNCharsetId;
			}
			// When the client national charset is a Unicode one, it is chosen again to follow the
			// server. A server database charset of 871 or 873 is copied over; otherwise
			// OracleHelper derives one from the new national charset id.
			set
			{
				serverNCharsetId = value;
				if (OracleHelper.IsUnicodeCharsetId(clientNCharsetId))
				{
					if (serverCharsetId == 871 || serverCharsetId == 873)
					{
						clientNCharsetId = serverCharsetId;
					}
					else
					{
						clientNCharsetId = OracleHelper.GetUnicodeCharsetId(this.ServerNCharsetId);
					}
				}
			}
		}
		public int SessionId
		{
			get
			{
				return sessionId;
			}
			set
			{
				sessionId = value;
			}
		}
		public int SerialNumber
		{
			get
			{
				return serialNumber;
			}
			set
			{
				serialNumber = value;
			}
		}
		public byte ProtocolVersion
		{
			get
			{
				return protocolVersion;
			}
			set
			{
				protocolVersion = value;
			}
		}
		public byte ServerTypeCode
		{
			get
			{
				return serverTypeCode;
			}
			set
			{
				serverTypeCode = value;
			}
		}
		public bool IsFastAuth
		{
			get
			{
				return isFastAuth;
			}
			set
			{
				isFastAuth = value;
			}
		}
		public bool IsFastAuthAllowed
		{
			get
			{
				return isFastAuthAllowed;
			}
		}
		/// <summary>
		/// Seconds, capped at 2147483 so the later multiplication by 1000 stays within int: 2147483
		/// × 1000 = 2147483000, which is below int.MaxValue.
		/// </summary>
		public int ConnectTimeoutSeconds
		{
			get
			{
				return connectTimeout;
			}
			set
			{
				if (value > 2147483)
				{
					connectTimeout = 2147483;
				}
				else
				{
					connectTimeout = value;
				}
			}
		}
		/// <summary>
		/// Write-only. The value is in seconds, capped like ConnectTimeoutSeconds, and passed to
		/// the connector in milliseconds. If the connector has been disposed, the session is marked
		/// closed under the lock instead of throwing.
		/// </summary>
		public int CommandTimeout
		{
			set
			{
				int timeout = value;
				try
				{
					if (timeout > 2147483)
					{
						timeout = 2147483;
					}
					// The connector is touched only while the session is open and only when the
					// millisecond value differs from its current one.
					if (isOpen && connector.Status2 != timeout * 1000)
					{
						connector.SetStatus(timeout * 1000);
					}
				}
				catch (ObjectDisposedException)
				{
					lock (this)
					{
						isOpen = false;
					}
				}
			}
		}
		/// <summary>
		/// Milliseconds, read straight from the connector's current status.
		/// </summary>
		public int CurrentTimeout
		{
			get
			{
				return connector.Status2;
			}
		}
		public int DefaultSduSize
		{
			get
			{
				return defaultSduSize;
			}
		}
		public int MaxSduSize
		{
			get
			{
				return maxSduSize;
			}
		}
		/// <summary>
		/// The setter swaps the auth session object; the constructor creates the first one, bound
		/// to this session.
		/// </summary>
		public OracleAuthSession SessionInfo
		{
			get
			{
				return sessionInfo;
			}
			set
			{
				sessionInfo = value;
			}
		}
	}
}
