/*
 * Walks an exception's InnerException chain from the outermost exception inward, yielding each
 * exception, its ToString text or its Message. The message walk also feeds a newline-joined
 * summary. The iterators are lazy, so the chain is read only while enumerating.
 */
namespace Torrovel.Privolia.Shared.Extensions;

public static class ExceptionExtensions
{
    public static IEnumerable<Exception> GetAllExceptions(this Exception exception)
    {
        var currentEx = exception;
        // The starting exception is always yielded first, so an exception without inner exceptions
        // gives exactly one item.
        yield return currentEx;

        while (currentEx.InnerException != null)
        {
            currentEx = currentEx.InnerException;
            yield return currentEx;
        }
    }

    public static IEnumerable<string> GetAllExceptionAsString(this Exception exception)
    {
        var currentEx = exception;
        yield return currentEx.ToString();

        while (currentEx.InnerException != null)
        {
            currentEx = currentEx.InnerException;
            yield return currentEx.ToString();
        }
    }

    public static IEnumerable<string> GetAllExceptionMessages(this Exception exception)
    {
        var currentEx = exception;
        yield return currentEx.Message;

        while (currentEx.InnerException != null)
        {
            currentEx = currentEx.InnerException;
            yield return currentEx.Message;
        }
    }

    public static string GetAllMessages(this Exception exception)
    {
        // Example: outer message "A" wrapping inner "B" gives "A", Environment.NewLine, "B".
        return string.Join(Environment.NewLine, exception.GetAllExceptionMessages());
    }
}
