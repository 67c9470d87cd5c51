// ReSharper disable InconsistentNaming

namespace StaffApp.Receipt
{
    /// <summary>
    /// Mutable value struct that groups receipt data: register id, number and date as strings, five
    /// double amounts, and three further string fields.
    /// </summary>
    public struct ReceiptValues
    {
        public string registerId;
        public string registerReceiptNr;
        public string registerReceiptDate;
        public double value1;
        public double value2;
        public double value3;
        public double value4;
        public double value5;
        public string turnoverCounterAes256ICM;
        public string certificateSerialNr;
        public string signaturePreviousReceipt;
    }
}
