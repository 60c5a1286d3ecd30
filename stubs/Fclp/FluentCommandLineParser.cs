/*
 * Stand-in for the FluentCommandLineParser library, which no registry here serves: a small working
 * replacement holding only what XmlToHtmlReader's Program.cs calls. Options are given as
 * "-x value" or "--name value"; a bool option given alone is true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Fclp.Internals;

namespace Fclp.Internals
{
    /// <summary>
    /// One option set up on the parser: its names, description and what it hands its value to.
    /// </summary>
    public class CommandLineOption<T> : ICommandLineOption
    {
        private Action<T> _callback = v => { };
        private bool _hasDefault;
        private T _default;

        public CommandLineOption(char shortName, string longName)
        {
            ShortName = shortName.ToString();
            LongName = longName;
        }

        public string ShortName { get; private set; }
        public string LongName { get; private set; }
        public string Description { get; private set; }
        public bool IsRequired { get; private set; }

        public bool TakesValue
        {
            get { return typeof(T) != typeof(bool); }
        }

        public CommandLineOption<T> Callback(Action<T> callback)
        {
            _callback = callback;
            return this;
        }

        public CommandLineOption<T> WithDescription(string description)
        {
            Description = description;
            return this;
        }

        public CommandLineOption<T> Required()
        {
            IsRequired = true;
            return this;
        }

        public CommandLineOption<T> SetDefault(T value)
        {
            _default = value;
            _hasDefault = true;
            return this;
        }

        public bool Bind(string value)
        {
            if (value == null)
            {
                if (TakesValue) return false;
                value = bool.TrueString;
            }

            T converted;
            try
            {
                converted = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return false;
            }

            _callback(converted);
            return true;
        }

        public bool BindDefault()
        {
            if (_hasDefault) _callback(_default);
            return !IsRequired;
        }
    }

    public interface ICommandLineOption
    {
        string ShortName { get; }
        string LongName { get; }
        string Description { get; }
        bool TakesValue { get; }

        /// <summary>Hands the given value (null when none followed the name) to the callback.</summary>
        bool Bind(string value);

        /// <summary>Called for an option left out; false when it was required.</summary>
        bool BindDefault();
    }
}

namespace Fclp
{
    public class FluentCommandLineParser
    {
        private readonly List<ICommandLineOption> _options = new List<ICommandLineOption>();

        public FluentCommandLineParser()
        {
            HelpOption = new HelpOption();
        }

        public IEnumerable<ICommandLineOption> Options
        {
            get { return _options; }
        }

        public HelpOption HelpOption { get; private set; }

        public CommandLineOption<T> Setup<T>(char shortName, string longName)
        {
            var option = new CommandLineOption<T>(shortName, longName);
            _options.Add(option);
            return option;
        }

        public HelpOption SetupHelp(params string[] names)
        {
            HelpOption.Names = names;
            return HelpOption;
        }

        public CommandLineParserResult Parse(string[] args)
        {
            var result = new CommandLineParserResult();
            var given = new HashSet<ICommandLineOption>();

            for (var i = 0; i < args.Length; i++)
            {
                // Only "-" and "--" prefixes are recognised, and a value must be the next
                // argument; the real library also accepts "/" and joined forms such as -i:value or
                // -i=value, and takes "-d-" as false.
                var name = args[i].StartsWith("--") ? args[i].Substring(2)
                    : args[i].StartsWith("-") ? args[i].Substring(1) : null;
                if (name == null) continue;

                if (HelpOption.Names.Contains(name))
                {
                    result.HelpCalled = true;
                    continue;
                }

                var option = _options.FirstOrDefault(o => o.ShortName == name || o.LongName == name);
                if (option == null)
                {
                    result.HasErrors = true;
                    continue;
                }

                string value = null;
                if (option.TakesValue && i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                {
                    value = args[++i];
                }

                given.Add(option);
                if (!option.Bind(value)) result.HasErrors = true;
            }

            foreach (var option in _options.Where(o => !given.Contains(o)))
            {
                if (!option.BindDefault()) result.HasErrors = true;
            }

            if (result.HelpCalled) HelpOption.ShowHelp(_options);
            return result;
        }
    }

    public class HelpOption
    {
        private Action<string> _callback = text => { };

        public HelpOption()
        {
            Names = new string[0];
        }

        public string[] Names { get; set; }

        public HelpOption Callback(Action<string> callback)
        {
            _callback = callback;
            return this;
        }

        /// <summary>Hands the callback one line per option: its names and description.</summary>
        public void ShowHelp(IEnumerable<ICommandLineOption> options)
        {
            var text = new StringBuilder();
            foreach (var option in options)
            {
                text.AppendLine(string.Format("\t-{0}, --{1}\t{2}", option.ShortName, option.LongName,
                    option.Description));
            }

            _callback(text.ToString());
        }
    }

    public class CommandLineParserResult
    {
        public bool HelpCalled { get; set; }
        public bool HasErrors { get; set; }
    }
}
