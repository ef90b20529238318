using System;
using System.IO;
using System.Text;
using Devart.Common;
using Devart.Licensing;
using Xunit;

namespace Security.Tests.P015Security
{
  // The licence check stays in force: no key is made here, and none passes.
  public class LicenceTests
  {
    [Fact]
    public void PlainValidatorRejectsMissingMalformedAndForgedKeys()
    {
      var validator = new LicenseValidator();
      string id;
      Assert.Equal(1, validator.ValidateLicense("", "app", false, out id));
      Assert.Equal(2, validator.ValidateLicense("not base64!", "app", false, out id));
      var random = new byte[96];
      new Random(1).NextBytes(random);
      Assert.NotEqual(0, validator.ValidateLicense(Convert.ToBase64String(random), "app", false, out id));
    }

    [Fact]
    public void MachineBoundDataUnprotectsOnlyWithTheMachineKey()
    {
      byte[] payload = Encoding.UTF8.GetBytes("licence block of seventeen+ bytes");
      byte[] sealedData = MachineBoundCipher.Protect(payload, true);
      bool flag;
      Assert.Equal(payload, MachineBoundCipher.Unprotect(sealedData, out flag, null));
      Assert.True(flag);
      byte[] otherKey = new byte[16];
      otherKey[0] = 1;
      Assert.Throws<InvalidDataException>(() => MachineBoundCipher.Unprotect(sealedData, out flag, otherKey));
    }
  }
}
