/*
 * Two messages for the engine page. GeneratorSetEnginePageMessage is the one CustomScrollView
 * sends, with menu text, enum and Sender "StringMessage". GeneratorSetEngineMessage has no enum
 * and presets Sender to "MessageString" instead.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class GeneratorSetEngineMessage : MessageBase
    {
        public string Message { get; set; }
        public string PageName { get; set; }

        public GeneratorSetEngineMessage()
        {
            Sender = "MessageString";
        }
    }

    class GeneratorSetEnginePageMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public string PageName { get; set; }

        public NavigationPageEnum MessageAsEnum { get; set; }
        public GeneratorSetEnginePageMessage()
        {
            Sender = "StringMessage";
        }
    }
}
