/*
 * Reads the country, state, city and financial year lists and checks them against the seeded rows.
 * Where the seed fixes a whole list, the test compares it exactly, order included. Elsewhere it
 * only looks for one known entry, so extra rows do not break it.
 */
using System.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    public class CountryTests
    {
        [Fact]
        public void GetCountry_ListsSeededCountries()
        {
            Assert.Contains(Api.Get("/api/CountryApi/GetCountry"), c => (string)c["CountryName"] == "India");
        }

        [Fact]
        public void GetStates_GivesTheCountrysStatesAndNoneForUnknownId()
        {
            // Country id 1 has exactly these three states in this order. An unknown id gives an
            // empty list, not an error.
            var states = Api.Get("/api/CountryApi/GetStates?id=1").Select(s => (string)s["StateName"]).ToList();
            Assert.Equal(new[] { "Gujarat", "Karnataka", "Maharashtra" }, states);
            Assert.Empty(Api.Get("/api/CountryApi/GetStates?id=999"));
        }

        [Fact]
        public void GetAllStates_ListsEveryState()
        {
            Assert.Contains(Api.Get("/api/CountryApi/GetAllStates"), s => (string)s["StateName"] == "Gujarat");
        }

        [Fact]
        public void GetCity_GivesTheStatesCities()
        {
            // State id 2 has exactly these two cities, in this order.
            var cities = Api.Get("/api/CountryApi/GetCity?id=2").Select(c => (string)c["CityName"]).ToList();
            Assert.Equal(new[] { "Ahmedabad", "Surat" }, cities);
        }

        [Fact]
        public void GetAllCity_ListsEveryCity()
        {
            Assert.Contains(Api.Get("/api/CountryApi/GetAllCity"), c => (string)c["CityName"] == "Pune");
        }

        [Fact]
        public void GetFinancialYearData_ZeroListsAllAndAnIdListsThatYear()
        {
            // Id 0 lists every year, and the seed holds at least two; any other id returns only
            // that one year.
            Assert.True(Api.Get("/api/CountryApi/GetFinancialYearData?id=0").Count() >= 2);
            var one = Api.Get("/api/CountryApi/GetFinancialYearData?id=2").Single();
            Assert.Equal("2026-2027", (string)one["Years"]);
        }

        [Fact]
        public void FinancialYearMaster_GivesTheCurrentYearFlag()
        {
            var years = Api.Get("/api/FinancialYear/GetFinancialYearData");
            // Exactly one year carries CurrentFY 1.
            Assert.Equal("2026-2027", (string)years.Single(y => (int)y["CurrentFY"] == 1)["FinancialYearName"]);
        }
    }
}
