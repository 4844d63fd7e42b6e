/*
 * Exercises pieces of the common library: DelegateCommand and its typed form, the WPF resources
 * compiled into the assembly, LocalizationProvider's enum texts, and EnumToItemsSourceConverter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using TelneVia.Common.Commands;
using TelneVia.Common.Converters;
using TelneVia.Common.Localization;
using TelneVia.Devices.Ens220;
using Xunit;

namespace TelneVia.Tests
{
    public class CommonTests
    {
        [Fact]
        public void CommandsFollowTheirPredicateAndTakeNullAsDefault()
        {
            bool enabled = false;
            int runs = 0, raised = 0;
            var command = new DelegateCommand(() => runs++, () => enabled);
            command.CanExecuteChanged += (s, e) => raised++;
            Assert.False(command.CanExecute(null));
            enabled = true;
            command.RaiseCanExecuteChangedDispatched();
            Assert.True(command.CanExecute());
            command.Execute(null);
            Assert.Equal(1, runs);
            // The handler is expected to have run once by this point, from the single
            // RaiseCanExecuteChangedDispatched call.
            Assert.Equal(1, raised);
            Assert.True(new DelegateCommand(() => { }).CanExecute());

            var given = new List<DayOfWeek>();
            var typed = new DelegateCommand<DayOfWeek>(given.Add, day => day != DayOfWeek.Sunday);
            // A null parameter is taken as default(DayOfWeek), which is Sunday, and the predicate
            // rejects Sunday; the string "Monday" is converted and accepted.
            Assert.False(typed.CanExecute(null));
            Assert.True(typed.CanExecute("Monday"));
            typed.Execute(null);
            typed.Execute(DayOfWeek.Friday);
            // Execute does not consult the predicate: the null parameter becomes Sunday and is
            // still added.
            Assert.Equal(new[] { DayOfWeek.Sunday, DayOfWeek.Friday }, given.ToArray());
        }

        [Fact]
        public void ColorPaletteIsCompiledUnderItsPackPath()
        {
            using (var stream = typeof(DelegateCommand).Assembly.GetManifestResourceStream("TelneVia.Common.g.resources"))
            using (var reader = new ResourceReader(stream))
            {
                // WPF compiles XAML into the assembly's g.resources under lowercase keys with a
                // .baml extension.
                Assert.Contains("styles/telneviacolors.baml", reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            }
        }

        [Fact]
        public void EnumTextsComeFromTheRegisteredStringsElseFromTheMembersName()
        {
            LocalizationProvider.RegisterLocalizationResource(TelneVia.Ens21xDashboard.Localization.Strings.ResourceManager);
            Assert.Equal("Sample count", LocalizationProvider.GetEnumText(TelneVia.Ens21xDashboard.Models.AbscissaType.SampleCount));
            // Oversampling.O_7 has no entry in the registered strings, so the member's own name is
            // returned.
            Assert.Equal("O_7", LocalizationProvider.GetEnumText(Ens220.Oversampling.O_7));
        }

        [Fact]
        public void EnumConverterListsBoxedValues()
        {
            var items = new EnumToItemsSourceConverter().Convert(typeof(DayOfWeek), null, null, null) as IEnumerable<object>;
            // Given an enum type, the converter returns all of that enum's values boxed, in the
            // same order as Enum.GetValues.
            Assert.Equal(Enum.GetValues(typeof(DayOfWeek)).Cast<object>(), items);
            Assert.Equal(7, (new EnumToItemsSourceConverter().Convert(DayOfWeek.Monday, null, null, null) as IEnumerable<object>).Count());
            // A value that is neither an enum type nor an enum member gives null.
            Assert.Null(new EnumToItemsSourceConverter().Convert("text", null, null, null));
        }
    }
}
