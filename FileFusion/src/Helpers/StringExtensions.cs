/*
 * Fills "{name}" placeholders in a template. Each lambda's parameter name picks the placeholder,
 * and the lambda's result replaces it; a null result becomes an empty string.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace FileFusion.Helpers;

public static class StringExtensions
{
    public static string Format(this string template, params Expression<Func<string, object>>[] args)
    {
        // If two lambdas use the same parameter name, ToDictionary throws ArgumentException.
        var replacements = args.ToDictionary(e => "{" + e.Parameters[0].Name + "}", e => e.Compile().Invoke(e.Parameters[0].Name));
        var sb = new StringBuilder(template);

        foreach (var kv in replacements)
        {
            sb.Replace(kv.Key, kv.Value != null ? kv.Value.ToString() : string.Empty);
        }
        return sb.ToString();
    }
}
