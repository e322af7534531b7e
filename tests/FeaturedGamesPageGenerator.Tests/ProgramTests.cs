/*
 * Runs the page generator's entry point end to end against files in a fresh temporary folder per
 * test. Run captures everything the program prints by swapping Console.Out and restoring it
 * afterwards. One test writes a two-game JSON config and checks the generated HTML: the title, the
 * script's game entries in config order with their store URLs, the indexed list items with icon
 * and text, and the measurement ID in the tag manager snippet. The other tests check that a wrong
 * argument count, a missing config or unparsable JSON each print a message and leave no new or
 * changed page.
 */
using System;
using System.IO;

using Xunit;

namespace FeaturedGamesPageGenerator.Tests
{
    // Every test starts the program through its entry point and swaps Console.Out, so they stay in
    // one class, which xunit runs one test at a time.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp path gives each test instance its own folder, and xunit
        /// builds a new instance per test, so the constructor and Dispose bracket every test.
        /// </summary>
        private readonly string folder = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );

        // Program Tests
        public ProgramTests()
        {
            Directory.CreateDirectory( folder );
        }

        // Dispose
        public void Dispose()
        {
            // Recursive delete also removes the config and any page the program wrote.
            Directory.Delete( folder, true );
        }

        // Run
        private static string Run( params string[] args )
        {
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();

            Console.SetOut( output );

            try
            {
                // The assembly holding PageConfig is the program's, so EntryPoint is its Main; it
                // is static, hence the null target, and args is wrapped so Invoke passes it as
                // Main's single string array parameter.
                typeof( PageConfig ).Assembly.EntryPoint.Invoke( null, new object[] { args } );
            }
            finally
            {
                // Restoring in finally keeps a throwing Main from leaving later tests writing into
                // this StringWriter.
                Console.SetOut( original );
            }

            return output.ToString();
        }

        // Generates Page With Games In Config Order
        [Fact]
        public void GeneratesPageWithGamesInConfigOrder()
        {
            string config = Path.Combine( folder, "games.json" );
            string page = Path.Combine( folder, "index.html" );

            File.WriteAllText( config, @"{
  ""PageTitle"": ""More Games"",
  ""MeasurementId"": ""G-TEST123"",
  ""GameConfigList"": [
    { ""Name"": ""First Game"", ""Description"": ""First text"", ""AndroidPackageName"": ""com.example.first"", ""IOSAppStoreId"": ""111"", ""IconUrl"": ""https://example.com/first.png"" },
    { ""Name"": ""Second Game"", ""Description"": ""Second text"", ""AndroidPackageName"": ""com.example.second"", ""IOSAppStoreId"": ""222"", ""IconUrl"": ""https://example.com/second.png"" }
  ]
}" );

            Run( config, page );

            string html = File.ReadAllText( page );

            Assert.Contains( "<title> More Games </title>", html );

            // The trailing & pins the whole package name, and the second index being greater
            // proves the script lists games in config order.
            int firstEntry = html.IndexOf( "{ \"android_url\": \"market://details?id=com.example.first&", StringComparison.Ordinal );
            int secondEntry = html.IndexOf( "{ \"android_url\": \"market://details?id=com.example.second&", StringComparison.Ordinal );
            Assert.True( firstEntry >= 0 && secondEntry > firstEntry );
            Assert.Contains( "\"ios_url\": \"itms-apps://itunes.apple.com/app/id111\"", html );
            Assert.Contains( "\"ios_url\": \"itms-apps://itunes.apple.com/app/id222\"", html );

            int firstItem = html.IndexOf( "download_game(0)\"", StringComparison.Ordinal );
            int secondItem = html.IndexOf( "download_game(1)\"", StringComparison.Ordinal );
            Assert.True( firstItem >= 0 && secondItem > firstItem );
            // Slicing between download_game(0) and download_game(1) ties each icon and text to its
            // own index, so swapped contents would fail.
            string first = html.Substring( firstItem, secondItem - firstItem );
            string second = html.Substring( secondItem );
            Assert.Contains( "<img src = \"https://example.com/first.png\"", first );
            Assert.Contains( "<h3>First Game</h3><h4>First text</h4>", first );
            Assert.Contains( "<img src = \"https://example.com/second.png\"", second );
            Assert.Contains( "<h3>Second Game</h3><h4>Second text</h4>", second );

            Assert.Contains( "https://www.googletagmanager.com/gtag/js?id=G-TEST123\"", html );
            Assert.Contains( "gtag('config', 'G-TEST123');", html );
        }

        // Prints Usage Without Two Arguments
        [Fact]
        public void PrintsUsageWithoutTwoArguments()
        {
            string config = Path.Combine( folder, "games.json" );

            File.WriteAllText( config, "{ \"PageTitle\": \"T\", \"GameConfigList\": [] }" );

            string output = Run( config );

            Assert.StartsWith( "Usage : FeaturedGamesPageGenerator.exe JSON_CONFIG_FILE_PATH OUTPUT_HTML_FILE_PATH", output );
            // The folder holding only the config proves no page was created.
            Assert.Equal( new[] { config }, Directory.GetFiles( folder ) );
        }

        // Reports Missing Config And Keeps Output
        [Fact]
        public void ReportsMissingConfigAndKeepsOutput()
        {
            string page = Path.Combine( folder, "index.html" );

            File.WriteAllText( page, "old page" );

            string output = Run( Path.Combine( folder, "missing.json" ), page );

            Assert.Contains( "Config File Is Not Exist!", output );
            // Unchanged content proves the existing page was not overwritten.
            Assert.Equal( "old page", File.ReadAllText( page ) );
        }

        // Reports Unparsable Config And Writes Nothing
        [Fact]
        public void ReportsUnparsableConfigAndWritesNothing()
        {
            string config = Path.Combine( folder, "games.json" );
            string page = Path.Combine( folder, "index.html" );

            // The JSON stops after a property name, so parsing fails.
            File.WriteAllText( config, "{ \"PageTitle\": " );

            string output = Run( config, page );

            Assert.Contains( "Failed To Parse Config File!", output );
            Assert.False( File.Exists( page ) );
        }
    }
}
