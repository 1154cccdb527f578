namespace Belsavel.Core.Ios
{
    // The numeric App Store id of an iOS app
    public class AppleAppId
    {
        public AppleAppId(string id)
        {
            Id = id ?? string.Empty;
        }

        public string Id { get; private set; }

        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(Id); }
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
