/*
 * Entry point for a console tool that installs or removes a MobileProfile database schema. It
 * prints usage for a help switch, rejects any other lone argument, supplies default arguments when
 * none are given, and then passes the arguments to SqlServices, which parses them and does the
 * work.
 */
using System;
using System.Text;
using LorbeRo.Mobile.Profile.Sql;

namespace LorbeRo.Mobile.Profile
{
    public class MobileProfileUtility
    {
        private static StringBuilder usageInfo = new StringBuilder();
        static void Main(string[] args)
        {
            if (args.Length == 1)
            {
                if (args[0] == "-?" || args[0] == "/?")
                {
                    Console.WriteLine(Resources.UTILITY_INFO);
                    return;
                }
            }
            if (args.Length == 1)
            {
                if (args[0] != "-?" || args[0] != "/?")
                {
                    Console.WriteLine("Invlaid arguments specified");
                    Console.WriteLine(Resources.UTILITY_INFO);
                    return;
                }
            }
            if (args.Length == 0)
            {
                // With no arguments, the tool targets server .\SQLEXPRESS with Windows
                // authentication and database MobileProfile; splitting on single spaces yields
                // five tokens for the parser.
                string arg = "-S .\\SQLEXPRESS -E -D MobileProfile";
                args = arg.Split(new char[] { ' ' });
            }

            SqlServices sqlServices = new SqlServices(args);
            sqlServices.ManageMobileProfileFeature();
        }
    }
}
