#!/usr/bin/env bash
# Builds every part of QuameLix.sln into bin/ (with the stubs/win32 libraries) and,
# with "test", runs the xunit tests under Mono on an Xvfb display.
set -eo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build QuameLix.sln -nologo -v q -clp:ErrorsOnly
if [ -d stubs/win32 ]; then
  for lib in user32 kernel32; do
    gcc -shared -fPIC -O2 -o bin/lib$lib.so stubs/win32/$lib.c
  done
  # Mono's own config maps "kernel32.dll" into the runtime itself; an assembly's .config beside it
  # sends that assembly's kernel32 calls to bin/libkernel32.so instead (the project's own assemblies,
  # those built with a .pdb).
  for asm in bin/*.dll bin/*.exe; do
    [ -f "${asm%.*}.pdb" ] || continue
    grep -qai 'kernel32\.dll' "$asm" || continue
    [ -f "$asm.config" ] || printf '<configuration>\n</configuration>\n' > "$asm.config"
    grep -q 'libkernel32.so' "$asm.config" ||
      sed -i 's#</configuration>#  <dllmap dll="i:kernel32.dll" target="libkernel32.so" />\n</configuration>#' "$asm.config"
  done
fi
if [ "$1" = test ]; then
  packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
  runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
  cd bin
  timeout 3000 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" QuameLix.Tests.dll -parallel none -noshadow -noappdomain "${@:2}" 2>&1 | tee ../test-output.txt
fi
