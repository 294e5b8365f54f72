/*
 * Checks MITEBEX_SmartDate: an editable one keeps its date and ticks in step and Reset moves it to
 * the current time, while one made not editable ignores setDate and the Date setter.
 */
using System;
using FenreTix.Classes.Chronos;
using Xunit;

namespace FenreTix.Tests.Dates
{
    public class SmartDateTests
    {
        [Fact]
        public void SmartDateHoldsTicksAndDateAndResetsToNow()
        {
            DateTime date = new DateTime(2010, 5, 6, 7, 8, 9);
            MITEBEX_SmartDate smart = new MITEBEX_SmartDate(true, date);

            Assert.Equal(date, smart.Date);
            Assert.Equal(date.Ticks, smart.DateTicks);
            // Setting ticks moves the date: 42 ticks read back as new DateTime(42).
            smart.DateTicks = 42;
            Assert.Equal(new DateTime(42), smart.getDate());

            DateTime before = DateTime.Now;
            smart.Reset();
            // Reset lands between the times taken just before and just after it.
            Assert.True(smart.Date >= before && smart.Date <= DateTime.Now);
        }

        [Fact]
        public void SmartDateNotEditableBySetMethodsKeepsItsValue()
        {
            DateTime date = new DateTime(2010, 5, 6);
            MITEBEX_SmartDate smart = new MITEBEX_SmartDate(false, date);

            Assert.False(smart.setDate(DateTime.Now));
            Assert.False(smart.setDate(42L));
            // The setter throws nothing, but the date keeps its value.
            smart.Date = DateTime.Now;
            Assert.Equal(date, smart.Date);
        }
    }
}
