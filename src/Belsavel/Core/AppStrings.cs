/*
 * Looks up strings by key in game-context data and falls back to the key itself, formatting with
 * any arguments given.
 */
using Belsavel.Core.GameContext;

namespace Belsavel.Core
{
    public class AppStrings : GameContextModel<AppStringsMessage, AppStrings>
    {
        public string StringForKey(string key, params object[] args)
        {
            string value;
            // Missing data, a missing key or a null value all fall back to the key. For example,
            // "greeting" with no entry returns "greeting".
            if (!HasData() || !Data.data.TryGetValue(key, out value) || value == null)
            {
                value = key;
            }

            // Without arguments the value is returned unformatted, so literal braces in it cause
            // no error.
            if (args == null || args.Length == 0)
            {
                return value;
            }

            return string.Format(value, args);
        }
    }
}
