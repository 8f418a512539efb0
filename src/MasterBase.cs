/*
 * Fills the public or non-public instance properties of a subclass from a name-to-text map by
 * reflection, converting each text to the property's type; keys with no matching property are
 * ignored.
 */
using System.Collections.Generic;
using System.Reflection;

public class MasterBase {
    public void Load(Dictionary<string, string> param) {
        foreach (var key in param.Keys) {
            SetField(key, param[key]);
        }
    }

    private void SetField(string key, string value) {
        var prop = GetType().GetProperty(key, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

        if (prop == null) {
            return;
        }
        // Empty text for a non-string property becomes "0", so an int ends up 0 and a bool false.
        if (value == string.Empty && prop.PropertyType != typeof (string)) {
            value = "0";
        }

        // Property types outside this chain are left unchanged.
        if (prop.PropertyType == typeof (int)) {
            prop.SetValue(this, int.Parse(value), null);
        } else if (prop.PropertyType == typeof (string)) {
            prop.SetValue(this, value, null);
        } else if (prop.PropertyType == typeof (double)) {
            prop.SetValue(this, double.Parse(value), null);
        } else if (prop.PropertyType == typeof (float)) {
            prop.SetValue(this, float.Parse(value), null);
        } else if (prop.PropertyType == typeof (decimal)) {
            prop.SetValue(this, decimal.Parse(value), null);
        } else if (prop.PropertyType == typeof (bool)) {
            // Only the exact text "0" gives false; any other text, including "false", gives true.
            prop.SetValue(this, (value == "0") ? false : true, null);
        } else if (prop.PropertyType == typeof (System.Numerics.BigInteger)) {
            prop.SetValue(this, System.Numerics.BigInteger.Parse(value), null);
        }
    }
}
