/*
 * Registry of SpreadSheetBinding sources keyed by their Name. Register throws on a duplicate name,
 * Find returns null for an unknown name, and GetBindings returns a copied array.
 */
using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.SpreadSheet
{
  public class SpreadSheetBindingManager
  {
    /// <summary>
    /// Created lazily on first access, so every member works on a fresh instance.
    /// </summary>
    private Dictionary<string, SpreadSheetBinding> Bindings
    {
      get
      {
        if (_bindings == null)
          _bindings = new Dictionary<string, SpreadSheetBinding>();
        return _bindings;
      }
    }

    public void Register(SpreadSheetBinding binding)
    {
      Bindings.Add(binding.Name, binding);
    }

    public SpreadSheetBinding[] GetBindings()
    {
      SpreadSheetBinding[] result = new SpreadSheetBinding[Bindings.Count];
      Bindings.Values.CopyTo(result, 0);
      return result;
    }

    public SpreadSheetBinding Find(string name)
    {
      if (Bindings.ContainsKey(name))
        return Bindings[name];
      else
        return null;
    }

    private Dictionary<string, SpreadSheetBinding> _bindings = null;
  }
}
