/*
 * Shows an information text and returns the MessageBoxResult of the user's choice.
 */
using System.Windows;

namespace Interfaces
{
    public interface IMessageBoxHelper
    {
        MessageBoxResult ShowInfo(string text);
    }
}
