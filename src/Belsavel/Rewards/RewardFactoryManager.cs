namespace Belsavel.Rewards
{
    public static class RewardFactoryManager
    {
        private static IRewardFactory _factory;

        public static void SetFactory(IRewardFactory factory)
        {
            _factory = factory;
        }

        public static IRewardFactory GetFactory()
        {
            return _factory;
        }
    }
}
