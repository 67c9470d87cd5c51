/*
 * Splits an underscore-separated receipt string into an RKA header and ReceiptValues. Parse throws
 * on malformed input, such as too few parts or an unparsable number, while TryParse logs that
 * exception and returns false with a null receipt.
 */
namespace StaffApp.Receipt
{
	using System;
	using System.Globalization;
	using Com.Sage.AllaRix.Reusable.Logging;

	internal class RKVReceipt
	{
		public RKA RKA;
		public ReceiptValues ReceiptValues;

		public RKVReceipt(RKA rka, ReceiptValues receiptValues)
		{
			this.RKA = rka;
			this.ReceiptValues = receiptValues;
		}

		public RKVReceipt() : this(default(RKA), default(ReceiptValues))
		{
		}

		public static bool TryParse(string content, out RKVReceipt receipt)
		{
			try
			{
				receipt = Parse(content);
				return true;
			}
			catch (Exception e)
			{
				Logger.Error(e);
				receipt = null;
				return false;
			}
		}

		public static RKVReceipt Parse(string content)
		{
			var rka = new RKA();
			var receiptValues = new ReceiptValues();
			// parts[0] is never read, and the content needs at least 13 parts or the indexing
			// below throws.
			var parts = content.Split('_');

			// The text of parts[1] after its first character, up to '-', is algorithmSuiteIndex;
			// the next two characters are countryCode and the one after that is vdaIndex. For
			// example, "X1-AB2" gives "1", "AB" and "2".
			rka.algorithmSuiteIndex = parts[1].Substring(1, parts[1].IndexOf('-') - 1);
			rka.countryCode = parts[1].Substring(parts[1].IndexOf('-') + 1, 2);
			rka.vdaIndex = parts[1].Substring(parts[1].IndexOf('-') + 3, 1);
			receiptValues.registerId = parts[2];
			receiptValues.registerReceiptNr = parts[3];
			receiptValues.registerReceiptDate = parts[4];
			// German culture reads a comma as the decimal separator and a dot as the group
			// separator, so "1.234,56" becomes 1234.56.
			receiptValues.value1 = Double.Parse(parts[5],
				NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"));
			receiptValues.value2 = Double.Parse(parts[6],
				NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"));
			receiptValues.value3 = Double.Parse(parts[7],
				NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"));
			receiptValues.value4 = Double.Parse(parts[8],
				NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"));
			receiptValues.value5 = Double.Parse(parts[9],
				NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"));
			receiptValues.turnoverCounterAes256ICM = parts[10];
			receiptValues.certificateSerialNr = parts[11];
			receiptValues.signaturePreviousReceipt = parts[12];

			return new RKVReceipt(rka, receiptValues);
		}

	}
}
