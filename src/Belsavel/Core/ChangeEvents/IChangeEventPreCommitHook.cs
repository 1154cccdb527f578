/*
 * Edits or replaces a change event before submit, given the next version number.
 */
namespace Belsavel.Core.ChangeEvents
{
    public interface IChangeEventPreCommitHook
    {
        IChangeEvent EditChangeEventBeforeSubmit(IChangeEvent changeEvent, uint nextChangeEventVersion);
    }
}
