#!/usr/bin/env bash
# Stand-in for an installed Visual Studio .NET 2003, which can't be had here: it lays out in FOLDER
# only what InstallWizards reads of one, and a placeholder wizard package to install from.
#   FOLDER/registry   Mono's machine registry (give it as MONO_REGISTRY_PATH), with the 7.1 key's InstallDir
#   FOLDER/VS         the installation root, with each language's wizard and item folders and item lists
#   FOLDER/Temporary  the wizard package: Wizards\<lang>\<wizard>\, ProjectItems\<lang>\<wizard>.vsz, a .lic file
# Usage: stubs/vs2003.sh FOLDER
set -eu
folder=$(realpath -m "${1:?usage: $0 FOLDER}")

key="$folder/registry/LocalMachine/software/microsoft/visualstudio/7.1"
mkdir -p "$key"
echo "<values><value name=\"InstallDir\" type=\"string\">$folder/VS\\Common7\\IDE\\</value></values>" > "$key/values.xml"

# language folder, wizards folder, project items folder, local items folder, general list, specific list
while read -r lang wizards items local general specific; do
	local=${local//_/ }
	list="$folder/VS/$lang/$items/$local"
	mkdir -p "$folder/VS/$lang/$wizards" "$list/UI"
	echo "..\\Own.vsz|{00000000-0000-0000-0000-000000000000}|Own|1|Own item|{00000000-0000-0000-0000-000000000000}|4535| |Own" > "$list/$general"
	echo "..\\..\\Own.vsz|{00000000-0000-0000-0000-000000000000}|Own|1|Own item|{00000000-0000-0000-0000-000000000000}|4535| |Own" > "$list/UI/$specific"
	for wizard in RADvolutionWinFormWizard RADvolutionWinApplicationFormWizard; do
		mkdir -p "$folder/Temporary/Wizards/$lang/$wizard/Templates" "$folder/Temporary/ProjectItems/$lang"
		echo "// $wizard for $lang" > "$folder/Temporary/Wizards/$lang/$wizard/default.js"
		echo "$wizard template" > "$folder/Temporary/Wizards/$lang/$wizard/Templates/Form.txt"
		echo "Wizard=VsWizard.VsWizardEngine.7.1" > "$folder/Temporary/ProjectItems/$lang/$wizard.vsz"
	done
done <<'LANGUAGES'
VC# VC#Wizards CSharpProjectItems LocalProjectItems LocalProjectItems.vsdir ui.vsdir
VB7 VBWizards VBProjectItems Local_Project_Items LocalProjectItems.vsdir LocalUIProjectItems.vsdir
VJ# vjsharpwizards VJSharpProjectItems localprojectitems localprojectitems.vsdir ui.vsdir
LANGUAGES

echo "placeholder licence" > "$folder/Temporary/RADvolution.lic"
echo "placeholder read me" > "$folder/Temporary/ReadMe.txt"
