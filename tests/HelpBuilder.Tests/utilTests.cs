/*
 * Tests two util helpers: which strings count as whole numbers, and what Find returns for a file
 * name that is found in a folder and then found nowhere.
 */
using System;
using System.IO;
using HelpBuilder;
using Xunit;

namespace HelpBuilder.Tests
{
    public class utilTests
    {
        [Fact]
        public void isNumeric_is_true_only_for_a_whole_number_written_in_digits()
        {
            Assert.True(util.isNumeric("12"));
            // Leading zeros are accepted.
            Assert.True(util.isNumeric("000004"));
            Assert.False(util.isNumeric(""));
            Assert.False(util.isNumeric("Intro"));
            Assert.False(util.isNumeric("1a"));
            // A minus sign is not a digit.
            Assert.False(util.isNumeric("-1"));
        }

        [Fact]
        public void Find_returns_the_folder_that_holds_the_file_and_empty_when_there_is_none()
        {
            // A GUID makes the name unique, so no other file matches.
            string name = "utilTests-" + Guid.NewGuid().ToString("N") + ".exe";
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), "");
            try
            {
                Assert.Equal(folder, util.Find(name));
                File.Delete(Path.Combine(folder, name));
                // Nothing found yields an empty string, not null.
                Assert.Equal("", util.Find(name));
            }
            finally
            {
                // Runs even if an assertion fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
