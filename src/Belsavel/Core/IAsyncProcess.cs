/*
 * Work exposed as an IEnumerator, so it can run as a coroutine, for example through
 * CoroutineHelper.
 */
using System.Collections;

namespace Belsavel.Core
{
    public interface IAsyncProcess
    {
        IEnumerator Process();
    }
}
