/*
 * Resolves serialized types by matching only the simple assembly name against assemblies already
 * loaded, ignoring version, culture and key.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Com.PeltaTia {
  internal class ClipboardManagerAXSerializationBinder : SerializationBinder {
    public override Type BindToType(string assemblyName, string typeName) {
      Type deserializedType = null;

      string assemblySimpleName = assemblyName.Split(new char[] { ',' })[0];

      Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
      foreach (Assembly assy in assemblies) {
        if (assemblySimpleName == assy.FullName.Split(new char[] { ',' })[0]) {
          deserializedType = assy.GetType(typeName);
          break;
        }
      }
      // Null when no loaded assembly matches, or when the first match lacks typeName.
      return deserializedType;
    }
  }
}
