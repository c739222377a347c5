/*
 * Row of alternator values: one value plus three more named L1 to L3, where L1 is typed object and
 * the others are strings.
 */
using LormeBex.Helper.Common;
using GalaSoft.MvvmLight;

namespace LormeBex.Model
{
    public class DataAlternatorItemDetail
    {
        public string AlternatorValue { get; set; }
        public object AlternatorL1Value{ get; set; }
        public string AlternatorL2Value { get; set; }
        public string AlternatorL3Value { get; set; }
    }
}
