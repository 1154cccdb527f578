namespace Belsavel.Economy
{
}

namespace Belsavel.Boosts
{
}

namespace Belsavel.Core.Cloud
{
}
