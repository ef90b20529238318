/*
 * Plain value holder for the result of an open; its private constructor sets every field to its
 * default, the same as default(SshOpenResult).
 */
namespace Devart.Security.Ssh
{
  internal struct SshOpenResult
  {
    public bool HasValue;
    public IChannelSink Handle;
    public int Id;
    public string Name;
    private SshOpenResult(bool unused)
    {
      this.HasValue = false;
      this.Handle = (IChannelSink) null;
      this.Id = 0;
      this.Name = (string) null;
    }
  }
}
