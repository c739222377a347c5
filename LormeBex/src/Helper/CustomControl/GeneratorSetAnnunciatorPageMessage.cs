/*
 * Menu message for the generator-set annunciator page, built by CustomScrollView with menu text
 * and enum; Sender is preset to "StringMessage".
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace LormeBex.Helper.CustomControl
{
    class GeneratorSetAnnunciatorPageMessage : MessageBase, ICustomMessage
    {
        public string Message { get; set; }
        public string PageName { get; set; }

        public NavigationPageEnum MessageAsEnum { get; set; }
        public GeneratorSetAnnunciatorPageMessage()
        {
            Sender = "StringMessage";
        }
    }
}
