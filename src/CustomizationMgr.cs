/*
 * Holds the player's look (gender, render mode, palette index and the black guard, stealth and
 * secret colour overrides) and writes the resulting glow colour into every material in
 * playerMaterials through the "_GlowColor" shader property. GlowColor picks the colour in a fixed
 * order: black guard first, then stealth as black, then the secret colour, then the palette entry.
 * ToMask and FromMask pack gender, render mode and palette index into one int with BitMask32.
 * OnEnable sets the static Inst, so the last enabled instance wins, and Start keeps it across
 * scene loads.
 */
#region Using Directives

 using UnityEngine;

#endregion

public class CustomizationMgr : MonoBehaviour {
 public const string JsonKey = "cm";

#region Statics

 public enum Gender { Male, Female };

 public enum RenderMode { Normal, HD, Stereo3D };

 /// <summary>
 /// Mask layout: bit 0 is set for any non-Female gender, bit 1 is set only for HD, and the palette
 /// index is packed between indices 2 and 8.
 /// </summary>
 private const int GenderBitIndex = 0;

 private const int RenderBitIndex = 1;

 private const int ColorPackStartIndex = 2;

 private const int ColorPackEndIndex = 8;

 #endregion

#region Serialized Fields

 public Color[] palette;

 public Color blackGuardColor;

 public Color secretColor;

 public Material[] playerMaterials;

 public int glowColor;

 public Gender gender;

 public bool isBlackGuard;

 public bool usingSecretColor;

 public bool stealth;

 public RenderMode renderMode = RenderMode.HD;

#endregion

#region Getters

 public static CustomizationMgr Inst {
  get {
   return cInst;
  }
 }

 public Color GlowColor {
  get {
   if (isBlackGuard) {
    return blackGuardColor;
   }
   else if (stealth) {
    return Color.black;
   }
   else if (usingSecretColor) {
    return secretColor;
   }
   // Throws if glowColor is outside palette.
   return palette[glowColor];
  }
 }

 public int SelectedColor {
  get {
   return glowColor;
  }
 }

 public int ToMask {
  get {
   BitMask32 bits = BitMask32.Empty;
   bits.SetBit(GenderBitIndex, gender != Gender.Female);
   // Normal and Stereo3D both encode as 0, so FromMask restores either one as Normal.
   bits.SetBit(RenderBitIndex, renderMode == RenderMode.HD);
   bits.Pack(ColorPackStartIndex, ColorPackEndIndex, glowColor);
   return bits.mask;
  }
 }

#endregion

#region aMono

 private void OnEnable() {
  cInst = this;
 }

 private void Start() {
  DontDestroyOnLoad(this);
  if (isBlackGuard) {
   SetMaterialColor(blackGuardColor);
  }
  else {
   SetMaterialColor(palette[glowColor]);
  }
 }

#endregion

#region Publics

 public void FromMask(int mask) {
  print(mask);
  BitMask32 bits = new BitMask32();
  bits.mask = mask;
  gender = (bits.GetBit(GenderBitIndex) ? Gender.Male : Gender.Female);
  renderMode = (bits.GetBit(RenderBitIndex) ? RenderMode.HD : RenderMode.Normal);
  // Goes through SetGlowColor, so loading a mask also clears stealth and the secret colour, but
  // not black guard.
  SetGlowColor(bits.Unpack(ColorPackStartIndex, ColorPackEndIndex));
 }

 /// <summary>
 /// Returns true only when the flag actually changes; turning black guard on clears the other two
 /// overrides directly.
 /// </summary>
 public bool EnableBlackGuard(bool flag) {
  if (isBlackGuard != flag) {
   isBlackGuard = flag;
   if (isBlackGuard) {
    usingSecretColor = false; stealth = false;
   }
   SetMaterialColor(GlowColor);
   return true;
  }
  return false;
 }

 public bool EnableSecretColor(bool flag) {
  // The flag && guard means disabling touches nothing else; EnableSecretColor(true) calls
  // EnableStealth(false), which short-circuits its own nested calls, so the two methods do not
  // recurse into each other.
  bool blackguardChanged = flag && EnableBlackGuard(false);
  bool stealthChanged = flag && EnableStealth(false);
  if (blackguardChanged || stealthChanged || (usingSecretColor != flag)) {
   usingSecretColor = flag; stealth = false;
   SetMaterialColor(GlowColor);
   return true;
  }
  return false;
 }

 public bool EnableStealth(bool flag) {
  bool blackguardChanged = flag && EnableBlackGuard(false);
  bool secretColorChanged = flag && EnableSecretColor(false);
  if (blackguardChanged || secretColorChanged || stealth != flag) {
   stealth = flag;
   SetMaterialColor(GlowColor);
   return true;
  }
  return false;
 }

 public bool SetGender(Gender gender) {
  // Returns true if black guard was switched off, even when the gender is unchanged.
  if (EnableBlackGuard(false) || this.gender != gender) {
   this.gender = gender;
   return true;
  }
  return false;
 }

 /// <summary>
 /// Clears stealth and the secret colour, then applies the palette entry straight to the materials.
 /// </summary>
 public bool SetGlowColor(int paletteIndex) {
  bool stealthChanged = EnableStealth(false);
  bool secretColorChanged = EnableSecretColor(false);
  if (stealthChanged || secretColorChanged || glowColor != paletteIndex) {
   glowColor = paletteIndex;
   usingSecretColor = false;
   SetMaterialColor(palette[glowColor]);
   return true;
  }
  return false;
 }

 #endregion

 #region Statics

 private static CustomizationMgr cInst;

 #endregion

 #region Helpers

 private void SetMaterialColor(Color c) {

  foreach (Material material in this.playerMaterials) {
   material.SetColor("_GlowColor", c);
  }
 }


 #endregion
}
