// Stand-in for FluentCommandLineParser (namespace Fclp; not served here). Written from its
// callers: options bound to properties of T by short ("-c") and long ("--config") names, string
// and bool values (a bool given alone is true; "true"/"false" may follow it), defaults, required
// options, and an error for a missing required option, a missing value or an unknown option.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Fclp
{
    /// <summary>
    /// Binds each registered option to a property of T and parses the arguments into those
    /// properties, collecting errors. An argument that matches no option is counted as an error
    /// here, while FluentCommandLineParser lists it among the additional options it found without
    /// raising an error.
    /// </summary>
    public interface ICommandLineParserResult
    {
        bool HasErrors { get; }
        string ErrorText { get; }
    }

    public interface ICommandLineParserFluentArgument<TProperty>
    {
        ICommandLineParserFluentArgument<TProperty> As(char shortName);
        ICommandLineParserFluentArgument<TProperty> As(char shortName, string longName);
        ICommandLineParserFluentArgument<TProperty> SetDefault(TProperty value);
        ICommandLineParserFluentArgument<TProperty> Required();
    }

    internal abstract class Option
    {
        public char ShortName;
        public string LongName;
        public bool IsRequired;
        public abstract Type ValueType { get; }
        public abstract void Assign(object target, object value);
        public abstract void AssignDefault(object target);
        public string Display => LongName == null ? "-" + ShortName : "-" + ShortName + "|--" + LongName;
    }

    internal class Option<TProperty> : Option, ICommandLineParserFluentArgument<TProperty>
    {
        private readonly PropertyInfo property;
        private bool hasDefault;
        private TProperty defaultValue;

        public Option(PropertyInfo property)
        {
            this.property = property;
        }

        public override Type ValueType => typeof(TProperty);

        public override void Assign(object target, object value) => property.SetValue(target, value);

        public override void AssignDefault(object target)
        {
            if (hasDefault)
                property.SetValue(target, defaultValue);
        }

        public ICommandLineParserFluentArgument<TProperty> As(char shortName)
        {
            ShortName = shortName;
            return this;
        }

        public ICommandLineParserFluentArgument<TProperty> As(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
            return this;
        }

        public ICommandLineParserFluentArgument<TProperty> SetDefault(TProperty value)
        {
            hasDefault = true;
            defaultValue = value;
            return this;
        }

        public ICommandLineParserFluentArgument<TProperty> Required()
        {
            IsRequired = true;
            return this;
        }
    }

    internal class ParserResult : ICommandLineParserResult
    {
        public List<string> Errors { get; } = new List<string>();
        public bool HasErrors => Errors.Count > 0;
        public string ErrorText => string.Join(Environment.NewLine, Errors);
    }

    public class FluentCommandLineParser<T> where T : new()
    {
        private readonly List<Option> options = new List<Option>();

        public T Object { get; } = new T();

        public ICommandLineParserFluentArgument<TProperty> Setup<TProperty>(Expression<Func<T, TProperty>> propertyPicker)
        {
            var property = (PropertyInfo)((MemberExpression)propertyPicker.Body).Member;
            var option = new Option<TProperty>(property);
            options.Add(option);
            return option;
        }

        public ICommandLineParserResult Parse(string[] args)
        {
            var result = new ParserResult();
            var given = new HashSet<Option>();

            foreach (var option in options)
                option.AssignDefault(Object);

            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                Option option = null;
                if (arg.StartsWith("--") && arg.Length > 2)
                    option = options.FirstOrDefault(o => o.LongName == arg.Substring(2));
                else if (arg.StartsWith("-") && arg.Length == 2)
                    option = options.FirstOrDefault(o => o.ShortName == arg[1]);

                if (option == null)
                {
                    result.Errors.Add($"Unknown option '{arg}'.");
                    continue;
                }

                given.Add(option);
                bool hasNext = i + 1 < args.Length;
                if (option.ValueType == typeof(bool))
                {
                    bool value = true;
                    if (hasNext && bool.TryParse(args[i + 1], out var parsed))
                    {
                        value = parsed;
                        i++;
                    }
                    option.Assign(Object, value);
                }
                else if (!hasNext)
                {
                    result.Errors.Add($"Option '{option.Display}' has no value.");
                }
                else
                {
                    try
                    {
                        // Values other than bool go through Convert.ChangeType, so an enum or list
                        // option gets the 'cannot take the value' error here, while
                        // FluentCommandLineParser parses both.
                        option.Assign(Object, Convert.ChangeType(args[++i], option.ValueType));
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                    {
                        result.Errors.Add($"Option '{option.Display}' cannot take the value '{args[i]}'.");
                    }
                }
            }

            foreach (var option in options.Where(o => o.IsRequired && !given.Contains(o)))
                result.Errors.Add($"Option '{option.Display}' is required.");

            return result;
        }
    }
}
