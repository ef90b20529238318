/*
 * Keeps a process-wide table of Edwards curve definitions keyed by name. The static constructor
 * fills it once with the default curve, built from fixed constants and SHA-512. Lookups ignore
 * case because Register and Find both lowercase the name.
 */
using System;
using System.Collections.Generic;

namespace Devart.Cryptography.Ed
{
  internal class EdCurveRegistry
  {
    public static readonly string DefaultCurveName;

    private static readonly EdDomainParameters domain;

    private static readonly EdwardsCurve curve;

    private static readonly NamedEdCurve ed25519;

    private static readonly Dictionary<string, NamedEdCurve> curves;

    static EdCurveRegistry() {
      EdCurveRegistry.DefaultCurveName = "Ed25519";
      EdCurveRegistry.domain = new EdDomainParameters(256, EdByteUtils.FromHex("edffffffffffffffffffffffffffffffffffffffffffffffffffffffffffff7f"), new FieldElementCodec());
      EdCurveRegistry.curve = new EdwardsCurve(EdCurveRegistry.domain, EdByteUtils.FromHex("a3785913ca4deb75abd841414d0a700098e879777940c78c73fe6f2bee6c0352"), EdCurveRegistry.domain.a(EdByteUtils.FromHex("b0a00e4a271beec478e42fad0618432fa7d7fb3d99004d2b0bdfc14f8024832b")));
      EdCurveRegistry.ed25519 = new NamedEdCurve(EdCurveRegistry.DefaultCurveName, EdCurveRegistry.curve, "SHA-512", new EdPointEncoding(EdCurveRegistry.domain), EdCurveRegistry.curve.DecodePoint(EdByteUtils.FromHex("5866666666666666666666666666666666666666666666666666666666666666"), true));
      // The dictionary must exist before Register runs, so this assignment has to stay ahead of
      // the call below.
      EdCurveRegistry.curves = new Dictionary<string, NamedEdCurve>();
      EdCurveRegistry.Register(EdCurveRegistry.ed25519);
    }

    public static void Register(NamedEdCurve namedCurve) {
      // Dictionary.Add throws ArgumentException when a curve with the same lowercased name is
      // already registered.
      EdCurveRegistry.curves.Add(namedCurve.Name().ToLower(), namedCurve);
    }

    public static NamedEdCurve Find(string name) {
      // An unregistered name makes the indexer throw KeyNotFoundException, while "ED25519" and
      // "ed25519" both resolve to the default curve.
      return EdCurveRegistry.curves[name.ToLower()];
    }
  }
}
