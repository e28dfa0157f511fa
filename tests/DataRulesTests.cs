/*
 * Runs against the shared test database to check what the data layer reads and writes: conditions
 * read again on Refresh, removal of a methodic with what hangs on it, users split by system,
 * saving and editing of records, and how nulls and captured values compare in conditions. Rows
 * from other tests stay in the database, so each test picks out its own rows by the ids and names
 * it creates.
 */
using System.Linq;
using DataAccess.Entities;
using DataAccess.Enums;
using DataAccess.Managers;
using DataAccess.Providers;
using Utilities.DataVirtualization;
using Xunit;

namespace Tests
{
    [Collection("Database")]
    public class DataRulesTests
    {
        /// <summary>
        /// The provider's condition reads this field when it queries, not when the lambda is built;
        /// -1 matches no methodic, so the collection starts empty.
        /// </summary>
        private long selectedMethodicId = -1;

        /// <summary>
        /// Saves a serie for the methodic dated today and one SerieValue per given value, all on
        /// the methodic's first configurable parameter; Sample.CreateMethodic makes exactly one.
        /// </summary>
        private static ReagentSerie Serie(Methodic methodic, string name, params string[] values)
        {
            ReagentSerie serie = new ReagentSerie { IdMethodic = methodic.Id, Serie = name, DateBefore = System.DateTime.Today };
            serie.Save();
            long idConfParam = methodic.ConfigurableParameters.First().Id;
            foreach (string value in values)
                new SerieValue { IdSerie = serie.Id, IdConfParam = idConfParam, Value = value }.Save();
            return serie;
        }

        [Fact]
        public void ItemsProviderReadsItsConditionAgainAfterRefresh()
        {
            Methodic first = Sample.CreateMethodic("Refresh1");
            Methodic second = Sample.CreateMethodic("Refresh2");
            Serie(first, "A");
            Serie(second, "B");
            Serie(second, "C");
            VirtualizingCollection<ReagentSerie> series = new VirtualizingCollection<ReagentSerie>(
                new ItemsProvider<ReagentSerie>(o => o.IsTestSerie == 0 && o.IdMethodic == selectedMethodicId));
            Assert.Empty(series);

            selectedMethodicId = second.Id;
            // Changing the field alone shows nothing new: the collection keeps what it last read
            // until Refresh queries again.
            Assert.Empty(series);
            series.Refresh();
            // Both series of the second methodic come back, in the order they were saved.
            Assert.Equal(new[] { "B", "C" }, series.Select(s => s.Serie));

            selectedMethodicId = first.Id;
            series.Refresh();
            Assert.Equal(new[] { "A" }, series.Select(s => s.Serie));
        }

        [Fact]
        public void RemovingAMethodicTakesItsSeriesValuesAndOwnRowsOnly()
        {
            Methodic removed = Sample.CreateMethodic("Removed");
            Methodic kept = Sample.CreateMethodic("Kept");
            long serieId = Serie(removed, "R1", "1", "2").Id;
            Serie(removed, "R2", "3");
            Serie(kept, "K1", "4");
            long id = removed.Id;

            // Remove must delete the methodic with its series and their values, its parameters,
            // reagents and biomaterial links, as the assertions below check.
            MethodicManager.Remove(removed);

            Assert.Null(Methodic.SingleOrDefault(o => o.Id == id));
            Assert.False(ReagentSerie.Exists(o => o.IdMethodic == id));
            Assert.False(SerieValue.Exists(o => o.IdSerie == serieId));
            Assert.False(ConfigurableParameter.Exists(o => o.IdMethodic == id));
            Assert.False(Reagent.Exists(o => o.IdMethodic == id));
            Assert.False(MethodicBiomaterial.Exists(o => o.IdMethodic == id));
            // The other methodic's serie and value survive, and the removed methodic's group row
            // is left in place.
            Assert.Equal(new[] { "4" }, ReagentSerie.Find(o => o.IdMethodic == kept.Id).Single().SerieValues.Select(v => v.Value));
            Assert.NotNull(MethodicGroup.SingleOrDefault(o => o.Id == removed.IdMethodicGroup));
        }

        [Fact]
        public void UsersProviderKeepsToItsUserSystem()
        {
            new User { Login = "developer", Password = "p", UserSystem = (int)E_UserSystem.Methodics }.Save();
            new User { Login = "publisher", Password = "p", UserSystem = (int)E_UserSystem.Publication }.Save();

            // Each provider is limited to the UserSystem it is given, so the two collections split
            // the saved users.
            VirtualizingCollection<User> developers = new VirtualizingCollection<User>(new UsersProvider(E_UserSystem.Methodics));
            VirtualizingCollection<User> publishers = new VirtualizingCollection<User>(new UsersProvider(E_UserSystem.Publication));

            Assert.Contains("developer", developers.Select(u => u.Login));
            Assert.DoesNotContain("publisher", developers.Select(u => u.Login));
            Assert.All(publishers, u => Assert.Equal((int)E_UserSystem.Publication, u.UserSystem));
            Assert.Contains("publisher", publishers.Select(u => u.Login));
        }

        [Fact]
        public void RecordsSaveOnceEachAndRestoreWhatBeginEditSaw()
        {
            SpecialMethodic special = new SpecialMethodic { Name = "Special", DeployPassword = "x" };
            // The first save inserts and sets the Id; the second, after setting the password from
            // that Id, updates the same row, so Find returns a single record.
            special.Save();
            long id = special.Id;
            special.DeployPassword = id.ToString();
            special.Save();
            Assert.Equal(id.ToString(), SpecialMethodic.Find(o => o.Name == "Special").Single().DeployPassword);

            special.BeginEdit();
            special.Name = "Renamed";
            // CancelEdit puts back the Name that BeginEdit saw; EndEdit below saves the change to
            // the database.
            special.CancelEdit();
            Assert.Equal("Special", special.Name);
            special.BeginEdit();
            special.Name = "Renamed";
            special.EndEdit();
            Assert.Equal("Renamed", SpecialMethodic.SingleOrDefault(o => o.Id == id).Name);

            // Clearing the Id and marking the record new makes the next Save insert a second row
            // rather than update, leaving two rows named "Renamed".
            special.Id = 0;
            special.SetIsNew(true);
            special.Save();
            Assert.NotEqual(id, special.Id);
            Assert.Equal(2, SpecialMethodic.Find(o => o.Name == "Renamed").Count);
        }

        [Fact]
        public void ConditionsCompareNullsAndCapturedValuesAsTheScreensWriteThem()
        {
            Methodic methodic = Sample.CreateMethodic("Conditions");
            string login = "conditions";
            User user = new User { Login = login, Password = "p", UserSystem = (int)E_UserSystem.Publication };
            user.Save();

            // The captured local sits on the left of Equals and must still turn into a working
            // query condition.
            Assert.Single(User.Find(o => login.Equals(o.Login) && o.UserSystem == (int)E_UserSystem.Publication));
            // The duplicate check excludes the user's own row by Id, so the only user with this
            // login finds no other.
            Assert.False(User.Exists(o => o.Login.Equals(user.Login) && o.UserSystem == user.UserSystem && !o.Id.Equals(user.Id)));
            Assert.Contains(Methodic.Find(o => o.IdSpecial == null), m => m.Id == methodic.Id);
            // The notspecialmethodicsbygroup row shows -1 where the methodic's IdSpecial is null.
            Assert.Equal(-1, notspecialmethodicsbygroup.SingleOrDefault(o => o.Id == methodic.Id).IdSpecial);

            SpecialMethodic special = new SpecialMethodic { Name = "S" };
            special.Save();
            methodic.IdSpecial = special.Id;
            methodic.Save();
            Assert.Equal(new[] { methodic.Id }, special.Methodics.Select(m => m.Id));
            Assert.DoesNotContain(Methodic.Find(o => o.IdSpecial == null), m => m.Id == methodic.Id);
            // A condition mixing a constant and a captured value matches the view row of the
            // methodic now tied to this special one, with its group name.
            Assert.Contains(new ItemsProvider<notspecialmethodicsbygroup>(o => o.IdSpecial == -1 || o.IdSpecial == special.Id).FetchRange(0, 1000),
                m => m.Id == methodic.Id && m.GroupName == "Conditions group");
        }

        [Fact]
        public void RemovingASpecialMethodicLeavesItsMethodicsFreeToAssign()
        {
            Methodic methodic = Sample.CreateMethodic("Freed");
            SpecialMethodic special = new SpecialMethodic { Name = "Removed special" };
            special.Save();
            methodic.IdSpecial = special.Id;
            methodic.Save();

            // Deleting the special methodic clears IdSpecial on its methodics rather than removing
            // them, and the view shows -1 again.
            special.Delete();

            Assert.Null(Methodic.SingleOrDefault(o => o.Id == methodic.Id).IdSpecial);
            Assert.Equal(-1, notspecialmethodicsbygroup.SingleOrDefault(o => o.Id == methodic.Id).IdSpecial);
        }
    }
}
