#!/bin/sh
# Compiles Resources/ with Debian's aapt (against the Android framework's resources) and writes the app's
# Resource class, LormeBex.Droid.Resource, from the R.txt it prints, into OUT/Resource.designer.cs.
# aapt takes lower-case file names only, so files are compiled under lower-case names and the Resource class
# names each one as its file is written.
set -e
out=$1
cd "$(dirname "$0")"
rm -rf "$out/res"
for f in Resources/*/*; do
    dir=$out/res/$(basename "$(dirname "$f")")
    mkdir -p "$dir"
    cp "$f" "$dir/$(basename "$f" | tr 'A-Z' 'a-z')"
done
aapt package -f -M AndroidManifest.xml -S "$out/res" -I /usr/share/android-framework-res/framework-res.apk \
    -J "$out" --output-text-symbols "$out"
ls Resources/*/* | sed 's#.*/##; s#\..*##' | awk -v out="$out/Resource.designer.cs" '
    FILENAME == "-" { name[tolower($0)] = $0; next }
    $1 == "int" {
        kind = $2 == "anim" ? "Animation" : toupper(substr($2, 1, 1)) substr($2, 2)
        if (!(kind in fields)) order[++kinds] = kind
        fields[kind] = fields[kind] sprintf("            public const int %s = %s;\n", ($2 == "id" || !($3 in name)) ? $3 : name[$3], $4)
    }
    END {
        print "// Written by Resources.sh from aapt'\''s R.txt." > out
        print "[assembly: global::Android.Runtime.ResourceDesigner(\"LormeBex.Droid.Resource\", IsApplication = true)]\n" > out
        print "namespace LormeBex.Droid\n{\n    public partial class Resource\n    {" > out
        for (i = 1; i <= kinds; i++)
            printf "        public static class %s\n        {\n%s        }\n", order[i], fields[order[i]] > out
        print "    }\n}" > out
    }' - "$out/R.txt"
