/*
 * Turns a JSON config file into a single static HTML page that lists games with links to their app
 * store pages. Main needs exactly two arguments. It loads the config into the shared static
 * PageConfig field, then builds the page from that field and writes it to the output path, so
 * LoadPageConfig must return true before GenerateFeaturedGamesPage runs. The page carries a script
 * array of store URLs and one clickable row per game. Both come from the same list in the same
 * order, so a row's index selects its own URLs. Every failure is printed to the console and leaves
 * the output file untouched.
 */
using System;
using System.IO;

using Newtonsoft.Json;

namespace FeaturedGamesPageGenerator
{
    class Program
    {
        /// <summary>
        /// Set only when LoadPageConfig parses a config; it stays null until then, and
        /// GenerateFeaturedGamesPage reads it without checking.
        /// </summary>
        private static PageConfig PageConfig;

        // Exists
        private static bool Exists( string path )
        {
            return File.Exists( path );
        }

        // Read Text
        private static string ReadText( string path )
        {
            // A missing file gives an empty string instead of an exception, for example if the
            // file is removed between LoadPageConfig's existence check and this read.
            if( File.Exists( path ) )
            {
                return File.ReadAllText( path );
            }

            return string.Empty;
        }

        // Write Text
        private static void WriteText( string path, string data )
        {
            // Any existing output is removed first, then the whole page is written in one call;
            // File.WriteAllText writes UTF-8 without a byte order mark, which matches the charset
            // declared in the page's meta tag.
            if( File.Exists( path ) )
            {
                File.Delete( path );
            }

            File.WriteAllText( path, data );
        }

        // Load Page Config
        private static bool LoadPageConfig( string path )
        {
            // Returns true only when the file exists and deserializes to a non-null object; each
            // failure prints a message, returns false and leaves PageConfig as it was.
            if( Exists( path ) )
            {
                string data = ReadText( path );

                try
                {
                    // A JSON body of "null" or an empty file yields null, which is reported as a
                    // parse failure.
                    PageConfig = JsonConvert.DeserializeObject<PageConfig>( data ) ?? throw new JsonSerializationException( "Config is empty or null." );
                    return true;
                }
                catch( Exception e )
                {
                    // Any exception, whether malformed JSON, a type mismatch or the null case
                    // above, ends up here as a printed message, and the false result makes Main
                    // skip page generation.
                    Console.WriteLine( "Failed To Parse Config File! Error : " + e.Message );

                    return false;
                }
            }
            else
            {
                Console.WriteLine( "Config File Is Not Exist! Path : " + path );

                return false;
            }
        }

        // Generate Featured Games Page
        private static string GenerateFeaturedGamesPage()
        {
            // The page is one string built by appending fixed markup, with config values inserted
            // exactly as they appear in the JSON.
            string html = "";

            html += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
            html += "<html xmlns = \"http://www.w3.org/1999/xhtml\">";
            html += "<head>";
            html += "<meta http-equiv = \"Content-Type\" content = \"text/html; charset=UTF-8\"/>";
            html += "<meta http-equiv = \"Expires\" content = \"0\"/>";
            html += "<meta http-equiv = \"Pragma\" content = \"no-cache\"/>";
            html += "<meta http-equiv = \"Cache-Control\" content = \"no-store,no-cache\"/>";
            html += "<meta name = \"Handheldfriendly\" content = \"true\"/>";
            html += "<meta name = \"viewport\" content = \"width=device-width, initial-scale=1.0, user-scalable=no\"/>";
            html += "<meta name = 'robots' content = 'all'/>";
            html += "<meta name = \"keywords\" content = \"doodle, mobile, veltevia, game, games\"/>";
            html += "<meta name = \"description\" content = \"Make People's Mobile Life More Connected Through Games.\"/>";
            // C# concatenation treats null as empty, so a config without PageTitle gives a title
            // of just two spaces.
            html += "<title> " + PageConfig.PageTitle + " </title>";
            html += "<style>";
            html += "* {\n";
            html += "margin: 0;\n";
            html += "padding: 0;\n";
            html += "border: none;\n";
            html += "list-style: none;\n";
            html += "text-indent: 0;\n";
            html += "}\n";
            html += "\n";
            html += "body {\n";
            html += "font-family: Arial, Helvetica, sans-serif;\n";
            html += "}\n";
            html += "\n";
            html += "a, a:hover {\n";
            html += "text-decoration: none;\n";
            html += "}\n";
            html += "\n";
            html += ".main {\n";
            html += "width: 100%;\n";
            html += "height: auto;\n";
            html += "overflow: hidden;\n";
            html += "display: block;\n";
            html += "}\n";
            html += "\n";
            html += ".item_a {\n";
            html += "width: 100%;\n";
            html += "height: 60px;\n";
            html += "overflow: hidden;\n";
            // Stylesheet images such as bg.png, title.png and the button images are relative URLs,
            // so they resolve against the location the HTML page is served from.
            html += "background: url(bg.png);\n";
            html += "display: block;\n";
            html += "}\n";
            html += "\n";
            html += "li.ico {\n";
            html += "width: 48px;\n";
            html += "height: 48px;\n";
            html += "padding-left: 2px;\n";
            html += "padding-top: 4px;\n";
            html += "float: left;\n";
            html += "}\n";
            html += "\n";
            html += ".ico_game {\n";
            html += "left: 4px;\n";
            html += "top: 3px;\n";
            html += "z-index: 1;\n";
            html += "position: relative;\n";
            html += "}\n";
            html += "\n";
            html += ".game {\n";
            html += "text-align: left;\n";
            html += "padding-left: 10px;\n";
            html += "height: auto;\n";
            html += "overflow: hidden;\n";
            html += "position: absolute;\n";
            html += "left: 48px;\n";
            html += "width: auto;\n";
            html += "}\n";
            html += "\n";
            html += "h3 {\n";
            html += "!font-family:HelveticaNeueLTStd-Bd;\n";
            html += "font-size: 13px;\n";
            html += "line-height: 17px;\n";
            html += "color: #000;\n";
            html += "word-wrap: break-word;\n";
            html += "word -break: break-all;\n";
            html += "margin-top: 10px;\n";
            html += "}\n";
            html += "\n";
            html += "h4 {\n";
            html += "!font-family:HelveticaNeueLTStd-LtCn;\n";
            html += "font-size: 9px;\n";
            html += "line-height: 15px;\n";
            html += "font-weight: normal;\n";
            html += "color: #434343;\n";
            html += "margin-top: 5px;\n";
            html += "}\n";
            html += "\n";
            html += ".title {\n";
            html += "font-family: HelveticaNeueLTStd-BdCn;\n";
            html += "float: center;\n";
            html += "width: 100%;\n";
            html += "height: 40px;\n";
            html += "line-height: 40px;\n";
            html += "text-align: center;\n";
            html += "font-size: 20px;\n";
            html += "font-weight: bold;\n";
            html += "color: rgb(255, 255, 255);\n";
            html += "background: url(title.png);\n";
            html += "}\n";
            html += "\n";
            html += ".button-mao-float {\n";
            html += "position: absolute;\n";
            html += "right: 0;\n";
            html += "background: url(free_button.png);\n";
            html += "background-size: 100%;\n";
            html += "}\n";
            html += "\n";
            // The two media queries split at 480/481 px: wider screens get a 108 by 48 button, and
            // narrower ones switch to the small image at 76 by 34. Exactly one rule applies at any
            // width.
            html += "@media screen and (min-width: 481px) {\n";
            html += ".button-mao-float {\n";
            html += "margin: 8px 10px;\n";
            html += "width: 108px;\n";
            html += "height: 48px;\n";
            html += "}\n";
            html += "}\n";
            html += "\n";
            html += "@media screen and (max-width: 480px) {\n";
            html += ".button-mao-float {\n";
            html += "background: url(free_button_small.png);\n";
            html += "margin: 12px 7px;\n";
            html += "width: 76px;\n";
            html += "height: 34px;\n";
            html += "}\n";
            html += "}\n";
            html += "\n";
            html += "</style>";
            html += "<script type = \"text/javascript\">";
            // game_list gets one entry per game, in list order. Every entry ends with a comma, and
            // JavaScript array literals accept that trailing comma after the last one.
            html += "var game_list = [\n"; 

            for( int i = 0; i < PageConfig.GameConfigList.Count; ++i )
            {
                GameConfig config = PageConfig.GameConfigList[ i ];

                // Only the package name and the App Store id vary. A package name of
                // com.example.game gives a details link with id=com.example.game plus a fixed,
                // percent-encoded referrer query, and an iOS id of 123 ends the iOS link with
                // id123.
                html += "{ \"android_url\": \"market://details?id=" + config.AndroidPackageName + "&referrer=utm_source%3Dmore%26utm_medium%3Dbanner\", \"ios_url\": \"itms-apps://itunes.apple.com/app/id" + config.IOSAppStoreId + "\" },\n";
            }

            html += "];\n";
            // download_game receives the row index written by the second loop and records a click
            // event carrying that index. It then opens the iOS URL when the user agent mentions
            // iPhone, iPad, iPod or iOS, and the Android URL otherwise. gtag is defined by a later
            // script, which works because the function only runs on a click, after the head has
            // loaded.
            html += "function download_game(id)\n";
            html += "{\n";
            html += "gtag('event', 'click_link', {'event_category': 'click', 'event_label': 'link', 'value': id });\n";
            html += "if (/(iPhone|iPad|iPod|iOS)/i.test(navigator.userAgent))\n";
            html += "{\n";
            html += "location.href = game_list[id].ios_url;\n";
            html += "}\n";
            html += "else if (/(Android)/i.test(navigator.userAgent))\n";
            html += "{\n";
            html += "location.href = game_list[id].android_url;\n";
            html += "}\n";
            html += "else\n";
            html += "{\n";
            html += "location.href = game_list[id].android_url;\n";
            html += "}\n";
            html += "}\n";
            html += "</script>\n";
            // MeasurementId is used twice, in the tag loader's query string and in the gtag config
            // call; both must carry the same value for the click events to reach that property.
            html += "<script async src=\"https://www.googletagmanager.com/gtag/js?id=" + PageConfig.MeasurementId + "\"></script>\n";
            html += "<script>\n";
            html += "window.dataLayer=window.dataLayer || [];\n";
            html += "function gtag(){dataLayer.push(arguments);}\n";
            html += "gtag('js', new Date());\n";
            html += "gtag('config', '" + PageConfig.MeasurementId + "');\n";
            html += "</script>\n";
            html += "</head>";
            html += "<body>";
            html += "<center><div class=\"main\" id=\"mainbox\">";

            // An empty or absent GameConfigList gives a page with only the header; an explicit
            // null throws here and in the earlier loop.
            for( int i = 0; i < PageConfig.GameConfigList.Count; ++i )
            {
                GameConfig config = PageConfig.GameConfigList[ i ];

                // The i passed to download_game is this game's position in game_list, since both
                // loops walk the same list from zero. A broken icon URL falls back to
                // image-not-found.png, which is also resolved relative to the page.
                html += "<a href = \"javascript: void(0); \" onclick=\"download_game(" + i + ")\"><div class=\"item_a\"><ul style = \"position: absolute; width: 100% \" ><li class=\"ico\"><img src = \"" + config.IconUrl + "\" width=\"48\" height=\"48\" border=\"0\" class=\"ico_game\" onerror=\"this.src = 'image-not-found.png';\" /></li><li class=\"game\"><h3>" + config.Name + "</h3><h4>" + config.Description + "</h4></li><li class=\"button-mao-float\"></li></ul></div></a>";
            }

            html += "</div></center>";
            html += "</body>";
            html += "</html>";

            return html;
        }

        // Main
        static void Main( string[] args )
        {
            // Any argument count other than two prints the usage line and exits without reading or
            // writing a file.
            if( 2 != args.Length )
            {
                Console.WriteLine( "Usage : FeaturedGamesPageGenerator.exe JSON_CONFIG_FILE_PATH OUTPUT_HTML_FILE_PATH" );
                return;
            }

            string configJsonFilePath = args[ 0 ];
            string outputHtmlFile = args[ 1 ];

            if( LoadPageConfig( configJsonFilePath ) )
            {
                string html = GenerateFeaturedGamesPage();

                // A failed load never reaches this point, so an existing output file survives a
                // bad config.
                if( !string.IsNullOrEmpty( html ) )
                {
                    WriteText( outputHtmlFile, html );
                }
            }
        }
    }
}
