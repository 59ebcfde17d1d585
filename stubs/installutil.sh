#!/usr/bin/env bash
# Stands in for the host that runs installer classes with parameters (installutil /appdir=... /language=...):
# Mono's installutil passes none, so this runs OnBeforeInstall and OnAfterInstall of each [RunInstaller(true)]
# class of the assembly, as installutil does, with an InstallContext holding the given key=value parameters.
# usage: stubs/installutil.sh <assembly> key=value ...   (needs a display for the installer's dialogs)
set -euo pipefail
assembly=$(readlink -f "$1"); shift
script=$(mktemp --suffix .cs)
trap 'rm -f "$script"' EXIT
{
  echo 'var parameters = new string[] {'
  for p in "$@"; do printf '  @"%s",\n' "${p//\"/\"\"}"; done
  echo '};'
  cat <<'CS'
var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
foreach (var type in System.Reflection.Assembly.LoadFrom(System.Environment.GetEnvironmentVariable("ASSEMBLY")).GetTypes()) {
  var run = (System.ComponentModel.RunInstallerAttribute)System.Attribute.GetCustomAttribute(type, typeof(System.ComponentModel.RunInstallerAttribute));
  if (run == null || !run.RunInstaller) continue;
  var installer = (System.Configuration.Install.Installer)System.Activator.CreateInstance(type);
  installer.Context = new System.Configuration.Install.InstallContext(null, parameters);
  foreach (var step in new[] { "OnBeforeInstall", "OnAfterInstall" })
    typeof(System.Configuration.Install.Installer).GetMethod(step, flags).Invoke(installer, new object[] { new System.Collections.Hashtable() });
}
CS
} > "$script"
ASSEMBLY="$assembly" MONO_IOMAP=all csharp -r:System.Configuration.Install "$script"
