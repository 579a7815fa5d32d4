/*
 * Checks that Arguments turns one argument array holding every switch form into names read back
 * through its indexer, with quotes stripped, bare switches reading "true" and unknown names null.
 */
namespace ProdListMaker.Tests
{
    using CommandLine.Utility;
    using Xunit;

    public class ArgumentsTests
    {
        [Fact]
        public void ReadsEachParameterForm()
        {
            // "-flag" is followed by another switch and "-last" ends the array, so neither has a
            // value; the path and the quoted q value hold '=' and ':' but must stay whole.
            Arguments args = new Arguments(new[] { "-a", "one", "-flag", "--b=two", "/c:three", "-d", "'four'", "-e", @"C:\list=2.txt", "/q:\"Test-:-work\"", "-last" });

            Assert.Equal("one", args["a"]);
            Assert.Equal("two", args["b"]);
            Assert.Equal("three", args["c"]);
            Assert.Equal("four", args["d"]);
            Assert.Equal(@"C:\list=2.txt", args["e"]);
            Assert.Equal("Test-:-work", args["q"]);
            Assert.Equal("true", args["flag"]);
            Assert.Equal("true", args["last"]);
            Assert.Null(args["never"]);
        }
    }
}
