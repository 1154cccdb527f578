namespace Belsavel.Core.Android
{
    // The package name of an Android app, e.g. "com.storm8.game"
    public class AndroidAppId
    {
        public AndroidAppId(string id)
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
