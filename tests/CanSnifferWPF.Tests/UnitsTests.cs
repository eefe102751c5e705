/*
 * Checks unit conversion within and across unit families, and that unit descriptions come from
 * resources.
 */
using CanSnifferWPF;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Job L1: a parameter's value shown in another unit of its family.
    public class UnitsTests
    {
        [Fact]
        public void ConvertsWithinAFamilyAndLeavesOtherFamiliesAlone()
        {
            // 250 kPa is 2.5 bar, since 100 kPa is 1 bar.
            Assert.Equal(2.5f, UnitsConversion.ConvertValue(250f, UnitsEnumerator.kPa, UnitsEnumerator.bar), 3);
            // kPa and V are in different families, so the value is returned unchanged.
            Assert.Equal(250f, UnitsConversion.ConvertValue(250f, UnitsEnumerator.kPa, UnitsEnumerator.V));
            Assert.Contains(UnitsEnumerator.bar, UnitsConversion.GetAllUnits(UnitsEnumerator.kPa));
        }

        [Fact]
        public void UnitDescriptionComesFromTheEmbeddedResources()
        {
            // Reads the attribute from the RPM enum field by reflection; its description must not
            // be empty.
            var field = typeof(UnitsEnumerator).GetField(nameof(UnitsEnumerator.RPM));
            var attribute = (DescriptionFromResourcesAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionFromResourcesAttribute));
            Assert.False(string.IsNullOrEmpty(attribute.Description));
        }
    }
}
