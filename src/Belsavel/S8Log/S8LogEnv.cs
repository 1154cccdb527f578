/*
 * Environment setting for S8Log: unset (the default, value 0), QA or production.
 */
namespace Belsavel.S8Log
{
    public enum S8LogEnv
    {
        S8LogEnvUnset,
        S8LogEnvQA,
        S8LogEnvProd
    }
}
