/*
 * Carries the unit set being replaced and its replacement. UnitConverter and UnitParameter read
 * both of them.
 */
namespace LormeBex.Model
{
   public class ChangeUnitModel
    {
        public UnitSetModel OldUnitSet { get; set; }
        public UnitSetModel NewUnitSet { get; set; }
    }
}
