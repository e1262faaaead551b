namespace PelviNix.Models
{
    /// <summary>
    /// Member order follows the T_01 to T_43 tag numbers, so a tag's number is its enum value plus
    /// one, e.g. Amount (value 9) is T_10. Inserting or reordering members shifts every later tag.
    /// The numbers after each tag give the documented field length, e.g. Amount takes 12 and CardNo
    /// 19.
    /// </summary>
    public enum TagType
    {
        AcquirerId, // T_01     1     Acquirer ID
        IssuerId, // T_02     1     Issuer ID
        MercantId, // T_03     8     Merchant ID
        TerminalId, // T_04     8     Terminal ID
        RespCode, // T_05     2     Response Code
        TrxOutMsg, // T_06     20    Transaction Author.Resp. Message
        CardType, // T_07     3     Card type
        RefNo, // T_08     12    Reference Number
        AuthCode, // T_09     6     Transaction Author. Code
        Amount, // T_10     12    Transaction Amount
        SlipType, // T_11     2     Slip Type
        SlipBlockNo, // T_12     4     Block Number of Slip
        Digit, // T_13     1     Decimal Digit Count of Slip Fields
        InsCount, // T_14     2     Count of Installments
        BatchNo, // T_15     6     Batch Number
        StanNo, // T_16     6     STAN Number
        TrxDate, // T_17     6     Transaction Date
        TrxTime, // T_18     6     Transaction Time
        CardNo, // T_19     19    Used Card Number
        UsedBonus, // T_20     13    Used Point
        AvlblBonus, // T_21    13    Available Point
        BonusType, // T_22     2     Point Type
        BonusDef, // T_23     20    Point Definition
        UsedDiscnt, // T_24     13    Used Discount Value
        AvlblDiscnt, // T_25    13    Available Discount Value
        DiscntDef, // T_26     13    Discount Name
        DiscntType, // T_27     3     Type of Discount
        Currency, // T_28     12    Currency
        EcrOptions, // T_29     8     ECR Options
        TrxType, // T_30     3     Transaction Type
        TotalTrxCount, // T_31     6     Total Transaction Count
        ApplFlowInfo, // T_32     2     Flow Information
        EcrProtVers, // T_33     3     ECR Protocol Versions
        ZNo, // T_34     4     Z no.
        ReceiptNo, // T_35     4     Receipt no.
        EkuNo, // T_36     4     EKU no.
        MaintType, // T_37     2     Maintenance Types
        InternalErrCode, // T_38     2     Internal Error Code
        ApplVersInfo, // T_39     2     Application Versiyon Information
        Posem, // T_40     9     POS Employe
        Aid, // T_41     32    Application ID
        InfoQryType, // T_42     2     Query Information
        TrnSeqNo // T_43     12    Transaction Sequence Number
    }
}
