using Assets.Scripts;
using Assets.Scripts.Domain;
using Xunit;

namespace Program.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LevelNumbersFallIntoPacksOfTwentyAndNameThePackNumberAndVariant()
        {
            var settings = Settings.Instance;
            settings.levelNumber = 23;
            settings.solutionVariant = 1;

            Assert.Equal(2, settings.GetPack());
            Assert.Equal(3, settings.GetNumber());
            Assert.Equal(1, settings.GetPackPart());
            Assert.Equal("2-3", settings.GetBaseLevelName());
            Assert.Equal("2-3-1", settings.GetLevelName());
            Assert.Equal("2-3-2", settings.GetLevelNameWithVariant(2));
            Assert.Equal("1-20", Settings.GetBaseLevelName(20));
            Assert.Equal("2-1", Settings.GetBaseLevelName(21));
        }

        [Fact]
        public void APartOpensOnceEveryLevelOfThePartBeforeIsCompleted()
        {
            var save = new JsonSave();
            Assert.True(Settings.IsLevelOpen(5, save));
            Assert.False(Settings.IsLevelOpen(6, save));

            for (int number = 1; number <= 4; number++)
                save.completed[Settings.GetBaseLevelName(number) + "-0"] = true;
            save.completed["1-5-1"] = true;
            Assert.False(Settings.IsLevelOpen(6, save));

            save.completed["1-5-0"] = true;
            Assert.True(Settings.IsLevelOpen(10, save));
            Assert.False(Settings.IsLevelOpen(11, save));
        }
    }
}
