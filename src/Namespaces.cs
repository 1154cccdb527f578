namespace Belsavel.Economy
{
}

namespace Belsavel.Boosts
{
}
