/*
 * Represents a left-or-right side as two shared instances whose string form is their name, with a
 * helper that returns the opposite side.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.Hex.Generator {
  public class LR {
    string _name;

    public LR(string name) {
      _name = name;
    }

    public static readonly LR LEFT = new LR("left");
    public static readonly LR RIGHT = new LR("right");

    public static LR other(LR leftRight) {
      // Compares references, so any argument other than the LEFT instance, including null or a
      // newly constructed LR, yields LEFT.
      return leftRight == LEFT ? RIGHT : LEFT;
    }

    public override string ToString() {
      return _name;
    }
  }
}
