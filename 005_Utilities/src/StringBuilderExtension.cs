using System.Text;
using Fendavel.CommonUtils;

namespace Utilities
{
    public static class StringBuilderExtension
    {
        /// <summary>
        /// Formats str with args as string.Format does and appends a line break. The returned
        /// builder is not passed on.
        /// </summary>
        public static void AppendLineFormat(this StringBuilder stringBuilder, string str, params object[] args)
        {
            var x = stringBuilder.AppendLine(string.Format(str, args));
        }
    }
}
