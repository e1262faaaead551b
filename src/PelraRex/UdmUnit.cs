/*
 * Gathers the constants and shared static state the rest of the program reads: server paths,
 * serial settings, ASCII control bytes, paired request and response codes, tag identifiers with
 * their lengths, result codes with their messages, and a few mutable session fields. Almost
 * everything is compile-time constant. The mutable parts are the public static fields and the
 * TagInfo dictionary, which TagInitialize rebuilds by calling SetTagInfo once per tag type. Any
 * lookup in TagInfo depends on TagInitialize having run first, and calling it again replaces the
 * table instead of failing on existing keys.
 */
using PelviNix.Models;
using System;
using System.Collections.Generic;
using ValueType = PelviNix.Models.ValueType;

namespace PelraRex
{
    /// <summary>
    /// Static, so every value here is process-wide and there is no instance to create or share.
    /// </summary>
    public static class UdmUnit
    {
        /// <summary>
        /// Get-only and initialised to false, so nothing can switch it on at run time; changing it
        /// means editing this initializer.
        /// </summary>
        public static bool DevDebug { get; } = false;

        /// <summary>
        /// Unlike the path constants below, the base address, executable address and key are plain
        /// static fields and can be reassigned while running; the paths are relative and each
        /// begins with a slash.
        /// </summary>
        public static string ApiUrlBase = "https://api.invoice-platform.example";
        public static string ApiUrlExe = "https://storage.invoice-platform.example/common/apps/pos/release/PosClient.exe";
        public static string ApiKey = "YOUR_API_KEY";
        public const string ApiUrlCheckVersion = "/app/pos";
        public const string ApiUrlCheckApp = "/dealer/app/pos";
        /// <summary>
        /// Same string as ApiUrlCheckApp, so the path alone does not tell these two requests apart.
        /// </summary>
        public const string ApiUrlActivateApp = "/dealer/app/pos";
        public const string ApiUrlDaylight = "/dealer/app/pos/daylight";
        /// <summary>
        /// This and the next three constants are all the same orders path, so whatever separates
        /// these requests is not the path.
        /// </summary>
        public const string ApiUrlCheckInvoice = "/dealer/app/pos/orders";
        public const string ApiUrlSendResult = "/dealer/app/pos/orders";
        public const string ApiUrlSendReject = "/dealer/app/pos/orders";
        public const string ApiUrlSendPut = "/dealer/app/pos/orders";

        /// <summary>
        /// Keyed by TagType; readonly fixes only the reference, so entries can still be added or
        /// cleared. It stays empty until TagInitialize runs.
        /// </summary>
        public static readonly Dictionary<TagType, TagInfo> TagInfo = new();

        /// <summary>
        /// These session strings start empty and nothing in this class assigns them; any code can
        /// read or overwrite them.
        /// </summary>
        public static string ExeParams = "";

        public static string Token = "";

        public static string Uid = "";

        public static string MethodReq = "";

        public static char ConnType = '\u0001';

        /// <summary>
        /// Null until assigned; the internal setter limits writes to this assembly while any code
        /// may read it.
        /// </summary>
        public static byte[]? BankCode { get; internal set; }

        /// <summary>
        /// Same value as EOT below but typed byte, so it can go straight into a byte buffer without
        /// a cast.
        /// </summary>
        public const byte Eot = 0x04;
        /// <summary>
        /// Being const, these port and line settings are copied into calling code at compile time,
        /// so changing one needs callers rebuilt as well.
        /// </summary>
        public const string ComPort = "COM9";
        public const uint BaudRate = 115200;
        public const char Parity = '\0';
        public const char StopBits = '\0';
        /// <summary>
        /// A char holding the value 8, not the digit '8'.
        /// </summary>
        public const char DataBits = '\x0008';

        /// <summary>
        /// A three-way result where Timeout is 0; it is a result code, not a duration like
        /// AckTimeout.
        /// </summary>
        public const int Ok = 1;
        public const int Nok = -1;
        public const int Timeout = 0;

        //Control Bytes
        public const int Nul = 0x00;
        /// <summary>
        /// The ASCII control characters 0x00 to 0x1F, declared int so a received byte compares to
        /// them directly; storing one into a byte array needs an explicit cast.
        /// </summary>
        public const int SOH = 0x01;
        public const int STX = 0x02;
        public const int ETX = 0x03;
        public const int EOT = 0x04;
        public const int ENQ = 0x05;
        public const int ACK = 0x06;
        public const int BEL = 0x07;
        public const int B_S = 0x08;
        public const int TAB = 0x09;
        public const int L_F = 0x0A;
        public const int V_T = 0x0B;
        public const int F_F = 0x0C;
        public const int C_R = 0x0D;
        public const int S_O = 0x0E;
        public const int S_I = 0x0F;
        public const int DLE = 0x10;
        public const int DC1 = 0x11;
        public const int DC2 = 0x12;
        public const int DC3 = 0x13;
        public const int DC4 = 0x14;
        public const int NAK = 0x15;
        public const int SYN = 0x16;
        public const int ETB = 0x17;
        public const int CAN = 0x18;
        public const int E_M = 0x19;
        public const int SUB = 0x1A;
        public const int ESC = 0x1B;
        public const int F_S = 0x1C;
        public const int GRS = 0x1D;
        public const int R_S = 0x1E;
        public const int U_S = 0x1F;

        //Timeouts
        public const int AckTimeout = 60000;		//ACK Cevabi Icin Zaman Asimi
        /// <summary>
        /// Equal to AckTimeout, so both waits end after the same interval.
        /// </summary>
        public const int MsgTimeout = 60000;		//Mesaj Cevabi Icin Zaman Asimi

        public const int ApplistMsgSize = 12;
        public const int LineBytes = 10;
        /// <summary>
        /// Four equal 4096 limits kept under separate names, so one can change without the others.
        /// </summary>
        public const int LenMaxtlvdataex = 4096;
        public const int LenMaxtlvdata = 4096;
        public const int GmpMaxtlvdata = 4096;
        public const int MaxMsglen = 4096;
        /// <summary>
        /// TagInitialize registers exactly 43 tag types, matching this count; adding or removing a
        /// SetTagInfo call without updating it puts the two out of step.
        /// </summary>
        public const int TagTypeSize = 43;
        /// <summary>
        /// Connection kinds that ConnType is compared against: 0, 1 and 2.
        /// </summary>
        public const int NotConnected = 0x00;
        public const int Serial = 0x01;
        public const int Ip = 0x02;

        /// <summary>
        /// Request and response codes come in pairs that differ only in the middle byte. 0xFF8A60
        /// is the request, and adding 0x000400 gives the response 0xFF8E60.
        /// </summary>
        public const int DVCGMP3_INIT_REQ = 0xFF8A60;
        public const int DVCGMP3_INIT_RES = 0xFF8E60;

        public const int DVCGMP3_KEY_REQ = 0xFF8A62;
        public const int DVCGMP3_KEY_RES = 0xFF8E62;

        public const int DVCGMP3_CLOSE_REQ = 0xFF8A63;
        public const int DVCGMP3_CLOSE_RES = 0xFF8E63;

        public const int DVCGMP3_ECHO_REQ = 0xFF8A64;
        public const int DVCGMP3_ECHO_RES = 0xFF8E64;

        /// <summary>
        /// The string twin spells the same three bytes in hex, separated by spaces: 0xFF8E72
        /// becomes "FF 8E 72". The int and string forms must be changed together.
        /// </summary>
        public const int Dvcgmp3PayReq = 0xFF8A72;
        public const int Dvcgmp3PayResp = 0xFF8E72;
        public const string sDVCGMP3_PAY_RESP = "FF 8E 72";

        public const int DVCGMP3_SAVE_REQ = 0xFF8A7B;
        public const int DVCGMP3_SAVE_RESP = 0xFF8E7B;
        public const string sDVCGMP3_SAVE_RESP = "FF 8E 7B";

        public const int DVCGMP3_PRINTOUT_REQ = 0xFF8A7E;
        public const int DVCGMP3_PRINTOUT_RESP = 0xFF8E7E;
        public const string sDVCGMP3_PRINTOUT_RESP = "FF 8E 7E";

        /// <summary>
        /// Only a request code exists for printing a line; no paired response is defined.
        /// </summary>
        public const int DVCGMP3_PRINT_LINE_REQ = 0xFF8A73;

        public const int DVCGMP3_INFO_QUERY_REQ = 0xFF8A79;
        public const int DVCGMP3_INFO_QUERY_RESP = 0xFF8E79;

        public const int DVCGMP3_COPY_PRINT_REQ = 0xFF8A74;
        public const int DVCGMP3_COPY_PRINT_RESP = 0xFF8E74;
        public const string sDVCGMP3_COPY_PRINT_RESP = "FF 8E 74";

        public const int DVCGMP3_BATCH_CLOSE_REQ = 0xFF8A75;
        public const int DVCGMP3_BATCH_CLOSE_RESP = 0xFF8E75;
        public const string sDVCGMP3_BATCH_CLOSE_RESP = "FF 8E 75";

        public const int Dvcgmp3ApplListReq = 0xFF8A7D;
        public const int Dvcgmp3ApplListResp = 0xFF8E7D;

        public const int Dvcgmp3StatusInfoReq = 0xFF8A7F;
        public const int Dvcgmp3StatusInfoResp = 0xFF8E7F;
        
        public const int Dvcgmp3ConfigReq = 0xFF8A70;
        public const int Dvcgmp3ConfigResp = 0xFF8E70;

        /// <summary>
        /// Like the print-line request, this has no paired response constant.
        /// </summary>
        public const int Dvcgmp3StartMaintReq = 0xFF8A76;

        public const int Dvcgmp3TrxQueryReq = 0xFF8A71;
        public const int Dvcgmp3TrxQueryResp = 0xFF8E71;

        /// <summary>
        /// Reversal breaks the usual pattern, using 0x9A and 0x9E in the middle byte instead of
        /// 0x8A and 0x8E.
        /// </summary>
        public const int Dvcgmp3ReversalReq = 0xFF9A71;
        public const int Dvcgmp3ReversalResp = 0xFF9E71;

        /// <summary>
        /// Tag identifiers are written as integers whose hex digits are the tag bytes, and most
        /// take three bytes. Where a string twin exists, it lists the same bytes, as 0xDF8208 and
        /// "DF 82 08".
        /// </summary>
        public const int TagMngrOkcSerialNo = 0xDF8204;
        public const int TagMngrTrnSeqNo = 0xDF8208;
        public const string StagMngrTrnSeqNo = "DF 82 08";
        public const int TagMngrTrnDate = 0xDF8209;
        public const int TagMngrTrnTime = 0xDF820A;
        public const int TagMngrYokcCertif = 0xDFEF01;
        public const int TagMngrKeyCancelCnt = 0xDFEF02;
        public const int TagMngrCrypt = 0xDFEF03;
        public const int tagMNGR_STATUS = 0xDFEF04;
        public const int tagMNGR_ERR_RES_CODE = 0xDFEF06;
        public const string stagMNGR_ERR_RES_CODE = "DF EF 06";
        public const int tagMNGR_GEN_SPEC_SPACE = 0xDFEF07;
        public const int tagMNGR_EFTPOS_INDEX = 0xDFEF09;
        public const int tagMNGR_YOKC_SIGN_DATA = 0xDFEF0A;
        public const int tagMNGR_DRI_VER_INFO = 0xDFEF0B;
        public const int tagMNGR_DH_PRIME_P = 0xDFEF0C;
        public const int tagMNGR_DH_GEN_G = 0xDFEF0D;
        public const int tagMNGR_KEY_CHECK_VALUE = 0xDFEF0E;
        public const int tagMNGR_HMAC_VERIFY_DATA = 0xDFEF0F;
        public const int tagMNGR_DEV_BRAND = 0xDFC107;
        public const int tagMNGR_DEV_MODEL = 0xDFC108;
        public const int tagMNGR_DEV_SERIAL_NO = 0xDFC109;
        public const int tagMNGR_YOKC_BRAND = 0xDFC10A;
        public const int tagMNGR_YOKC_MODEL = 0xDFC10B;
        public const int tagMNGR_YOKC_SERIAL_NO = 0xDFC10C;
        public const int tagMNGR_REQ_DEV_RAND_NO = 0xDFC10D;
        public const int tagMNGR_RES_YOKC_RAND_NO = 0xDFC10E;
        public const int tagMNGR_ACQUIRER_ID = 0xDFEE06;
        public const string stagMNGR_ACQUIRER_ID = "DF EE 06";
        public const int tagMNGR_ISSUER_ID = 0xDFEE07;
        public const int tagMNGR_MERCANT_ID = 0xDFEE08;
        public const string stagMNGR_MERCANT_ID = "DF EE 08";
        public const int tagMNGR_TERMINAL_ID = 0xDFEE09;
        public const string stagMNGR_TERMINAL_ID = "DF EE 09";
        public const int tagMNGR_RESP_CODE = 0xDFEE26;
        public const string stagMNGR_RESP_CODE = "DF EE 26";
        public const int tagMNGR_TRX_OUT_MSG = 0xDFEE28;
        public const int tagMNGR_CARD_TYPE = 0xDFEE0F;
        public const int tagMNGR_REF_NO = 0xDFEE30;
        public const string stagMNGR_REF_NO = "DF EE 30";
        public const int tagMNGR_AUTH_CODE = 0xDFEE1D;
        public const string stagMNGR_AUTH_CODE = "DF EE 1D";
        public const int tagMNGR_AMOUNT = 0xDFEE0E;
        public const int tagMNGR_SLIP_TYPE = 0xDFEE1E;
        public const int tagMNGR_SLIP_BLOCK_NO = 0xDFEE20;
        public const int tagMNGR_SLIP_BLOCK = 0xDFEE21;
        public const int tagMNGR_DIGIT = 0xDFEE0D;
        public const int tagMNGR_INS_COUNT = 0xDFEE13;
        public const string stagMNGR_INS_COUNT = "DF EE 13";
        public const int tagMNGR_BATCH_NO = 0xDFEE0A;
        public const string stagMNGR_BATCH_NO = "DF EE 0A";
        public const int tagMNGR_STAN_NO = 0xDFEE0B;
        public const string stagMNGR_STAN_NO = "DF EE 0B";
        public const int tagMNGR_TRX_DATE = 0xDFEE11;
        public const string stagMNGR_TRX_DATE = "DF EE 11";
        public const int tagMNGR_TRX_TIME = 0xDFEE12;
        public const string stagMNGR_TRX_TIME = "DF EE 12";
        public const int tagMNGR_CARD_NO = 0xDFEE10;
        public const string stagMNGR_CARD_NO = "DF EE 10";
        public const int tagMNGR_BONUS_INFO = 0xDFED0B;
        public const int tagMNGR_USED_BONUS = 0xDFEE16;
        public const int tagMNGR_AVLBL_BONUS = 0xDFEE14;
        public const int tagMNGR_BONUS_TYPE = 0xDFEE53;
        public const int tagMNGR_BONUS_DEF = 0xDFEE17;
        public const int tagMNGR_DISCNT_INFO = 0xDFED0C;
        public const int tagMNGR_USED_DISCNT = 0xDFEE18;
        public const int tagMNGR_AVLBL_DISCNT = 0xDFEE15;
        public const int tagMNGR_DISCNT_TYPE = 0xDFEE60;
        public const int tagMNGR_DISCNT_DEF = 0xDFEE19;
        public const int tagMNGR_CURRENCY = 0xDFEE0C;
        public const int tagMNGR_ECR_OPTIONS = 0xDFEE22;
        public const int tagMNGR_TRX_TYPE = 0xDFEE02;
        public const string stagMNGR_TRX_TYPE = "DF EE 02";
        public const int tagMNGR_BATCH_CLOSE_INFO = 0xDFED0D;
        public const int tagMNGR_TOTAL_TRX_COUNT = 0xDFEE50;
        public const int tagMNGR_APPL_LIST = 0xDFED0F;
        public const int tagMNGR_APPL_FLOW_INFO = 0xDFEE44;
        public const int tagMNGR_ECR_PROT_VERS = 0xDFEE52;
        public const int tagMNGR_Z_NO = 0xDFED06;
        public const int tagMNGR_RECEIPT_NO = 0xDFED07;
        public const int tagMNGR_EKU_NO = 0xDFED08;
        /// <summary>
        /// The V3 numbering tags have values distinct from the Z_NO, RECEIPT_NO and EKU_NO tags
        /// above, so the two sets do not match each other.
        /// </summary>
        public const int tagMNGR_Z_NO_V3 = 0xDFEE5A;
        public const int tagMNGR_RECEIPT_NO_V3 = 0xDFEE5B;
        public const int tagMNGR_EKU_NO_V3 = 0xDFEE5C;
        public const int tagMNGR_MAINT_TYPE = 0xDFEE56;
        public const int tagMNGR_TRX_TYPE_LIST = 0xDFED0E;
        public const int tagMNGR_INTERNAL_ERR_CODE = 0xDFEE29;
        public const string stagMNGR_INTERNAL_ERR_CODE = "DF EE 29";
        public const int tagMNGR_CARD_PREFIX = 0xDFEE54;
        public const int tagMNGR_APPL_VERS_INFO = 0xDFEE55;
        public const int tagMNGR_POSEM = 0xDFEE59;
        public const int tagMNGR_AID = 0xDFEE57;
        public const int tagMNGR_INFO_QRY_TYPE = 0xDFEE58;
        public const int tagMNGR_TPDU = 0xDFF000;
        public const int tagMNGR_LICENSE_NO = 0xDFF001;
        public const int tagMNGR_CONN_INFO = 0xDFED0A;
        public const int tagMNGR_LOYALTY_CARD_NO = 0xDFEE67;
        public const int tagMNGR_LOYALTY_CARD_TRACK2 = 0xDFEE68;
        public const int tagMNGR_CASHBACKAMOUNT = 0xDFEE70;
        public const int tagMNGR_NTCM = 0xDFEE69;
        /// <summary>
        /// Same value, 0xDFEE67, as tagMNGR_LOYALTY_CARD_NO. Both names refer to one tag and cannot
        /// both be case labels in one switch.
        /// </summary>
        public const int tagMNGR_LOYALTYCARNUMBER = 0xDFEE67;
        public const int tagMNGR_LOYALTYCARBRAND = 0xDFEE71;
        public const int tagMNGR_NF_CONTAINER = 0xDFE001;
        /// <summary>
        /// A two-byte value, unlike the three-byte tags around it; tagMNGR_CUSTOME_DATA_GR below is
        /// also two bytes.
        /// </summary>
        public const int tagMNGR_NF_ECHODATA_BLOCK_SEND = 0xDF62;
        public const int tagMNGR_NF_ECHODATA_BLOCK_RECEIVE = 0xDFE101;
        public const int tagMNGR_MEMBER_NO = 0xDFF132;
        public const int tagMNGR_EXTERNAL_REF_NO = 0xDFF201;
        public const int tagMNGR_EXTERNAL_MERCHANT_ID = 0xDFF202;
        public const int tagMNGR_INVOICE_NO = 0xDFF203;
        public const int tagMNGR_INSTITUTION_ID = 0xDFF204;
        public const int tagMNGR_EXTERNAL_TRAN_TYPE = 0xDFF205;
        public const int tagMNGR_PROFIT_CENTER = 0xDFF206;
        public const int tagMNGR_EXTERNAL_TRAN_NAME = 0xDFF207;
        public const int tagMNGR_CARDREADER_OPTION_FLAG = 0xDFEE72;
        /// <summary>
        /// Starts with 0xFF8B, like the message codes, rather than 0xDF like the surrounding tags.
        /// </summary>
        public const int tagMNGR_MIDLE_TRANSREQ_MSG = 0xff8b05;
        public const int tagMNGR_CUSTOME_DATA_GR = 0xdf30;

        // Uzunluklar
        public const int tagMNGR_ACQUIRER_ID_LEN = 2;
        public const int tagMNGR_ISSUER_ID_LEN = 2;
        public const int tagMNGR_MERCANT_ID_LEN_MIN = 10;
        public const int tagMNGR_MERCANT_ID_LEN_MAX = 15;
        public const int tagMNGR_TERMINAL_ID_LEN = 8;
        public const int tagMNGR_RESP_CODE_LEN = 2;
        public const int tagMNGR_TRX_OUT_MSG_LEN_MIN = 10;
        public const int tagMNGR_TRX_OUT_MSG_LEN_MAX = 60;
        public const int tagMNGR_CARD_TYPE_LEN = 1;
        public const int tagMNGR_REF_NO_LEN_MIN = 10;
        public const int tagMNGR_REF_NO_LEN_MAX = 16;
        public const int tagMNGR_AUTH_CODE_LEN = 6;
        public const int tagMNGR_AMOUNT_LEN = 6;
        public const int tagMNGR_SLIP_FORMAT_LEN = 1;
        public const int tagMNGR_SLIP_ALIGNMENT_LEN = 1;
        public const int tagMNGR_SLIP_DATA_LENGTH_LEN = 1;
        public const int tagMNGR_SLIP_TYPE_LEN = 1;
        public const int tagMNGR_SLIP_BLOCK_NO_LEN = 1;
        public const int tagMNGR_DIGIT_LEN = 1;
        public const int tagMNGR_INS_COUNT_LEN = 1;
        public const int tagMNGR_BATCH_NO_LEN = 3;
        public const int tagMNGR_STAN_NO_LEN = 3;
        public const int tagMNGR_TRX_DATE_LEN = 3;
        public const int tagMNGR_TRX_TIME_LEN = 3;
        public const int tagMNGR_CARD_NO_LEN_MIN = 15;
        public const int tagMNGR_CARD_NO_LEN_MAX = 19;
        public const int tagMNGR_HASH_CARD_NO_LEN = 20;
        public const int tagMNGR_USED_BONUS_LEN = 6;
        public const int tagMNGR_AVLBL_BONUS_LEN = 6;
        public const int tagMNGR_BONUS_TYPE_LEN = 2;
        public const int tagMNGR_BONUS_DEF_LEN = 20;
        public const int tagMNGR_USED_DISCNT_LEN = 6;
        public const int tagMNGR_AVLBL_DISCNT_LEN = 6;
        public const int tagMNGR_DISCNT_DEF_LEN = 20;
        public const int tagMNGR_DISCNT_TYPE_LEN = 1;
        public const int tagMNGR_CURRENCY_LEN = 2;
        public const int tagMNGR_ECR_OPTIONS_LEN = 4;
        public const int tagMNGR_TRX_TYPE_LEN = 1;
        public const int tagMNGR_TOTAL_TRX_COUNT_LEN = 3;
        public const int tagMNGR_APPL_FLOW_INFO_LEN = 1;
        public const int tagMNGR_ECR_PROT_VERS_LEN = 1;
        public const int tagMNGR_Z_NO_LEN = 2;
        public const int tagMNGR_RECEIPT_NO_LEN = 3;
        public const int tagMNGR_EKU_NO_LEN = 2;
        public const int tagMNGR_MAINT_TYPE_LEN = 1;
        public const int tagMNGR_INTERNAL_ERR_CODE_LEN = 2;
        public const int tagMNGR_APPL_VERS_INFO_LEN = 8;
        public const int tagMNGR_POSEM_LEN = 1;
        public const int tagMNGR_AID_LEN = 14;
        public const int tagMNGR_INFO_QRY_TYPE_LEN = 1;
        public const int tagMNGR_TRN_SEQ_NO_LEN = 3;
        public const int tagMNGR_CARD_PREFIX_LEN = 6;
        /// <summary>
        /// The only negative entry, so it cannot collide with any real length.
        /// </summary>
        public const int tagMNGR_VARIABLE_LENGTH = -1;

        /// <summary>
        /// These repeat request codes from above: gun_sonu equals DVCGMP3_BATCH_CLOSE_REQ and
        /// islem_sorgu equals Dvcgmp3TrxQueryReq, so either name gives the same int.
        /// </summary>
        public const int gun_sonu = 0xFF8A75;
        public const int ek_nusha = 0xFF8A74;
        public const int banka_listesi = 0xFF8A7D;
        public const int durum_bilgilendirme = 0xFF8A7F;
        public const int konfigurasyon = 0xFF8A70;
        public const int bakim_baslat = 0xFF8A76;
        public const int islem_sorgu = 0xFF8A71;
        public const int bilgi_sorgu = 0xFF8A79;
        public const int kaydet = 0xFF8A7B;
        public const string kilitPasifSlipAc = "00000050";

        /// <summary>
        /// Two-character codes kept as strings, so the leading zero in "01" survives.
        /// </summary>
        public const string islemSatis = "01";
        public const string islemTaksitliSatis = "02";
        public const string islemIptal = "30";

        /// <summary>
        /// Each code has an errStr message with the same suffix, such as errCodeGunSonuYapilmali
        /// with errStrGunSonuYapilmali. Nothing in this class links a pair, so adding one means
        /// adding the other by hand.
        /// </summary>
        public const string errCodeBasarili = "0000";
        public const string errCodeBaglantiKurulamadi = "0010";
        public const string errCodeCevapAlinamadi = "0011";
        public const string errCodeGunSonuYapilmali = "0020";
        public const string errCodeGunSonuHatali = "0021";
        public const string errCodeTerminalKey = "0030";
        public const string errCodeTerminalKurulum = "0031";
        public const string errCodeTerminalKeyExchange = "0032";
        public const string errCodeTerminalParametre = "0033";
        public const string errCodeYigindaYok = "0040";
        public const string errCodeYiginaKaydedilemedi = "0041";
        public const string errCodeYigindaVarSlipVerilemiyor = "0042";
        public const string errCodeYigindaIslemYok = "0043";
        public const string errCodeKullaniciKesti = "0050";

        public const string errStrBasarili = "Odeme Bildirimi Basarili.";
        public const string errStrBaglantiKurulamadi = "Baglanti Kurulamadi!";
        public const string errStrCevapAlinamadi = "Cevap Alinamadi!";
        public const string errStrGunSonuYapilmali = "Gun Sonu Yapilmali!";
        public const string errStrGunSonuHatali = "Gun Sonu Hatali!";
        public const string errStrTerminalKey = "Terminal Keyleri Yuklenmeli!";
        public const string errStrTerminalKurulum = "Terminal Kurulum Yapilmali!";
        public const string errStrTerminalKeyExchange = "Terminal Key Exchange Yapilmali!";
        public const string errStrTerminalParametre = "Terminal Parametre Yuklenmeli/Guncellenmeli!";
        public const string errStrYigindaYok = "Islem Yigin Icerisinde Bulunamadi!";
        public const string errStrYiginaKaydedilemedi = "Islem Yigina Kaydedilemedi!";
        public const string errStrYigindaVarSlipVerilemiyor = "Islem Yiginda Var, Slip Verilemiyor!";
        public const string errStrYigindaIslemYok = "Yiginda Islem Yok!";
        public const string errStrKullaniciKesti = "Kullanici Kesti.";

        /// <summary>
        /// Three two-character response codes in plain text; the C variants below hold the same
        /// codes as hex text.
        /// </summary>
        public const string cevapOnayKodu1 = "00";
        public const string cevapOnayKodu2 = "08";
        public const string cevapOnayKodu3 = "11";

        /// <summary>
        /// Each is the hex of the ASCII bytes of the plain form. '0' is 0x30 and '8' is 0x38, so
        /// "08" becomes "3038" and "11" becomes "3131".
        /// </summary>
        public const string cevapOnayKodu1C = "3030";
        public const string cevapOnayKodu2C = "3038";
        public const string cevapOnayKodu3C = "3131";

        /// <summary>
        /// Builds one TagInfo from the tag and maximum length, fills its Value bytes with value,
        /// sets Flag, and stores the result under type.
        /// </summary>
        public static void SetTagInfo(TagType type, int tag, byte maxLength, ValueType valueType, string definition, int value, bool flag)
        {
            var info = new TagInfo(tag, maxLength);
            // In the default unchecked context the cast keeps only the low eight bits, so a value
            // of 0x1FF would fill with 0xFF.
            Array.Fill(info.Value, (byte)value);
            info.Flag = flag;

            // Dictionary.Add throws ArgumentException when type is already present, so each type
            // can be registered only once per fill of the table.
            TagInfo.Add(type, info);
        }

        /// <summary>
        /// Rebuilds the whole tag table, and must run before anything reads TagInfo.
        /// </summary>
        public static void TagInitialize()
        {
            // Clearing first lets this method run more than once; without it, a second run would
            // throw on its first Add.
            TagInfo.Clear();

            // Most maxLength arguments repeat the length constants as literals, so changing a
            // length constant does not change this table. For MIN and MAX pairs the MAX is passed,
            // as 16 for REF_NO.
            SetTagInfo(TagType.AcquirerId, tagMNGR_ACQUIRER_ID, 2, ValueType.Bcd, "ACQUIRER_ID", 0x00, false);
            SetTagInfo(TagType.IssuerId, tagMNGR_ISSUER_ID, 2, ValueType.Bcd, "ISSUER_ID", 0x00, false);
            SetTagInfo(TagType.MercantId, tagMNGR_MERCANT_ID, 15, ValueType.Ascii, "MERCANT_ID", 0x00, false);
            SetTagInfo(TagType.TerminalId, tagMNGR_TERMINAL_ID, 8, ValueType.Ascii, "TERMINAL_ID", 0x00, false);
            SetTagInfo(TagType.RespCode, tagMNGR_RESP_CODE, 2, ValueType.Ascii, "RESP_CODE", 0x00, false);
            // The int constant is accepted as a byte because a constant expression between 0 and
            // 255 converts implicitly; a value over 255 would fail to compile.
            SetTagInfo(TagType.TrxOutMsg, tagMNGR_TRX_OUT_MSG, tagMNGR_TRX_OUT_MSG_LEN_MAX, ValueType.Ascii, "TRX_OUT_MSG", 0x00, false);
            SetTagInfo(TagType.CardType, tagMNGR_CARD_TYPE, 1, ValueType.Byte, "CARD_TYPE", 0x00, false);
            SetTagInfo(TagType.RefNo, tagMNGR_REF_NO, 16, ValueType.Ascii, "REF_NO", 0x00, false);
            SetTagInfo(TagType.AuthCode, tagMNGR_AUTH_CODE, 6, ValueType.Ascii, "AUTH_CODE", 0x00, false);
            SetTagInfo(TagType.Amount, tagMNGR_AMOUNT, 6, ValueType.Bcd, "AMOUNT", 0x00, false);
            SetTagInfo(TagType.SlipType, tagMNGR_SLIP_TYPE, 1, ValueType.Byte, "SLIP_TYPE", 0x00, false);
            SetTagInfo(TagType.SlipBlockNo, tagMNGR_SLIP_BLOCK_NO, 1, ValueType.Byte, "SLIP_BLOCK_NO", 0x00, false);
            SetTagInfo(TagType.Digit, tagMNGR_DIGIT, 1, ValueType.Byte, "DIGIT", 0x00, false);
            SetTagInfo(TagType.InsCount, tagMNGR_INS_COUNT, 1, ValueType.Bcd, "INS_COUNT", 0x00, false);
            SetTagInfo(TagType.BatchNo, tagMNGR_BATCH_NO, 3, ValueType.Bcd, "BATCH_NO", 0x00, false);
            SetTagInfo(TagType.StanNo, tagMNGR_STAN_NO, 3, ValueType.Bcd, "STAN_NO", 0x00, false);
            SetTagInfo(TagType.TrxDate, tagMNGR_TRX_DATE, 3, ValueType.Bcd, "TRX_DATE", 0x00, false);
            SetTagInfo(TagType.TrxTime, tagMNGR_TRX_TIME, 3, ValueType.Bcd, "TRX_TIME", 0x00, false);
            SetTagInfo(TagType.CardNo, tagMNGR_CARD_NO, 19, ValueType.Ascii, "CARD_NO", 0x00, false);
            SetTagInfo(TagType.UsedBonus, tagMNGR_USED_BONUS, 6, ValueType.Bcd, "USED_BONUS", 0x00, false);
            SetTagInfo(TagType.AvlblBonus, tagMNGR_AVLBL_BONUS, 6, ValueType.Bcd, "AVLBL_BONUS", 0x00, false);
            SetTagInfo(TagType.BonusType, tagMNGR_BONUS_TYPE, 2, ValueType.Byte, "BONUS_TYPE", 0x00, false);
            SetTagInfo(TagType.BonusDef, tagMNGR_BONUS_DEF, 20, ValueType.Bcd, "BONUS_DEF", 0x00, false);
            SetTagInfo(TagType.UsedDiscnt, tagMNGR_USED_DISCNT, 6, ValueType.Bcd, "USED_DISCNT", 0x00, false);
            SetTagInfo(TagType.AvlblDiscnt, tagMNGR_AVLBL_DISCNT, 6, ValueType.Bcd, "AVLBL_DISCNT", 0x00, false);
            SetTagInfo(TagType.DiscntDef, tagMNGR_DISCNT_DEF, 20, ValueType.Bcd, "DISCNT_DEF", 0x00, false);
            SetTagInfo(TagType.DiscntType, tagMNGR_DISCNT_TYPE, 1, ValueType.Bcd, "DISCNT_TYPE", 0x00, false);
            SetTagInfo(TagType.Currency, tagMNGR_CURRENCY, 2, ValueType.Bcd, "CURRENCY", 0x00, false);
            SetTagInfo(TagType.EcrOptions, tagMNGR_ECR_OPTIONS, 4, ValueType.Byte, "ECR_OPTIONS", 0x00, false);
            SetTagInfo(TagType.TrxType, tagMNGR_TRX_TYPE, 1, ValueType.Byte, "TRX_TYPE", 0x00, false);
            SetTagInfo(TagType.TotalTrxCount, tagMNGR_TOTAL_TRX_COUNT, 3, ValueType.Ascii, "TOTAL_TRX_COUNT", 0x00, false);
            SetTagInfo(TagType.ApplFlowInfo, tagMNGR_APPL_FLOW_INFO, 1, ValueType.Byte, "APPL_FLOW_INFO", 0x00, false);
            SetTagInfo(TagType.EcrProtVers, tagMNGR_ECR_PROT_VERS, 1, ValueType.Byte, "ECR_PROT_VERS", 0x00, false);
            SetTagInfo(TagType.ZNo, tagMNGR_Z_NO, 2, ValueType.Bcd, "Z_NO", 0x00, false);
            SetTagInfo(TagType.ReceiptNo, tagMNGR_RECEIPT_NO, 3, ValueType.Bcd, "RECEIPT_NO", 0x00, false);
            SetTagInfo(TagType.EkuNo, tagMNGR_EKU_NO, 2, ValueType.Bcd, "EKU_NO", 0x00, false);
            SetTagInfo(TagType.MaintType, tagMNGR_MAINT_TYPE, 1, ValueType.Byte, "MAINT_TYPE", 0x00, false);
            SetTagInfo(TagType.InternalErrCode, tagMNGR_INTERNAL_ERR_CODE, 2, ValueType.Bcd, "INTERNAL_ERR_CODE", 0x00, false);
            SetTagInfo(TagType.ApplVersInfo, tagMNGR_APPL_VERS_INFO, 8, ValueType.Bcd, "APPL_VERS_INFO", 0x00, false);
            SetTagInfo(TagType.Posem, tagMNGR_POSEM, 1, ValueType.Bcd, "POSEM", 0x00, false);
            SetTagInfo(TagType.Aid, tagMNGR_AID, 14, ValueType.Bcd, "AID", 0x00, false);
            SetTagInfo(TagType.InfoQryType, tagMNGR_INFO_QRY_TYPE, 1, ValueType.Bcd, "INFO_QRY_TYPE", 0x00, false);
            // The only entry that uses the PascalCase TagMngrTrnSeqNo constant. It is the 43rd
            // registration, matching TagTypeSize.
            SetTagInfo(TagType.TrnSeqNo, TagMngrTrnSeqNo, 3, ValueType.Bcd, "TRN_SEQ_NO", 0x00, false);
        }
    }
}
