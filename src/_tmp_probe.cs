public class AsyncProcessor { public bool Active; public void Clear(){} public void AddProcess(object p){} }
public class AudioLoadingProcess { public AudioLoadingProcess(string s){} }
namespace Belsavel.Social.ChangeEvents {}
