// Stand-in for the CommandLineParser 1.9 library (Parser, OptionAttribute, HelpOptionAttribute),
// written from the calls in vimeoup: NuGet serves only 2.x, whose API differs.
using System;
using System.Linq;
using System.Reflection;

namespace CommandLine
{
    [AttributeUsage(AttributeTargets.Property)]
    public class OptionAttribute : Attribute
    {
        public OptionAttribute(string longName)
        {
            LongName = longName;
        }

        public OptionAttribute(char shortName, string longName) : this(longName)
        {
            ShortName = shortName;
        }

        public char? ShortName { get; private set; }
        public string LongName { get; private set; }
        public object DefaultValue { get; set; }
        public string HelpText { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class HelpOptionAttribute : Attribute
    {
    }

    public class Parser
    {
        public static readonly Parser Default = new Parser();

        /// <summary>
        /// Fills the options from "--name value", "-n value" and bool switches, after setting every
        /// DefaultValue. Help, an unknown option or a bad value print the usage and return false.
        /// </summary>
        public bool ParseArguments(string[] args, object options)
        {
            var properties = options.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(p => p.GetCustomAttribute<OptionAttribute>() != null).ToList();

            foreach (var property in properties)
                property.SetValue(options, property.GetCustomAttribute<OptionAttribute>().DefaultValue);

            for (int i = 0; i < args.Length; i++)
            {
                var property = properties.FirstOrDefault(p => Names(p.GetCustomAttribute<OptionAttribute>()).Contains(args[i]));

                // -h and --help are no option of their own: they end here too.
                if (property == null)
                    return Usage(options);

                if (property.PropertyType == typeof(bool))
                {
                    property.SetValue(options, true);
                    continue;
                }

                if (++i == args.Length)
                    return Usage(options);

                try
                {
                    property.SetValue(options, Convert.ChangeType(args[i], property.PropertyType));
                }
                catch (FormatException)
                {
                    return Usage(options);
                }
                catch (OverflowException)
                {
                    return Usage(options);
                }
            }

            return true;
        }

        static string[] Names(OptionAttribute option)
        {
            return option.ShortName == null ? new[] { "--" + option.LongName } : new[] { "--" + option.LongName, "-" + option.ShortName };
        }

        static bool Usage(object options)
        {
            var help = options.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.GetCustomAttribute<HelpOptionAttribute>() != null);

            if (help != null)
                Console.WriteLine(help.Invoke(options, null));

            return false;
        }
    }
}

namespace CommandLine.Text
{
    // Options.cs and Program.cs import this namespace; nothing in it is called.
    internal static class Namespace
    {
    }
}
