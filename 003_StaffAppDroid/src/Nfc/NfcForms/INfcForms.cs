/*
 * Defines an NFC service: it reports availability, writes NDEF messages to tags, and raises events
 * as tags appear, connect and disconnect.
 */
using System;
using NdefLibrary.Ndef;

namespace StaffApp.Droid.Nfc.NfcForms
{
    public interface INfcForms
    {
        bool IsAvailable { get;}

        void WriteTag(NdefMessage message);

        event EventHandler<NfcFormsTag> NewTag;
        event EventHandler<NfcFormsTag> TagConnected;
        event EventHandler<NfcFormsTag> TagDisconnected;
    }
}
