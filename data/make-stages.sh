#!/bin/sh
# Makes the patch files that are not plain text, from their sources in data/:
# - Patch/Area<N>Stage.json and Patch/weekly.json: what InfoManager.ReadStageJsonData reads, the
#   UTF-16LE text (no BOM) of Stages/*.json under DES-CBC with PKCS#7 padding, as
#   TextEncrypt.SaveEncryptionFile writes it. Key and IV are the config's Stage_EncryptKey and
#   Stage_EncryptIV (_RefGameConfig.xts). Only the player's area file is ever loaded, and levels
#   are found by their global number, so every area file holds all the levels.
# - Patch/commonData.ab: the bundle CommonDefine.ExternValue opens, a zip of Bundle/ExternValue.txt.
set -e
cd "$(dirname "$0")"
KEY=$(printf '%s' '<DESKEY>' | od -An -tx1 | tr -d ' \n')
IV=$(printf '%s' '<DES_IV>' | od -An -tx1 | tr -d ' \n')
enc() { iconv -f UTF-8 -t UTF-16LE "$1" | openssl enc -des-cbc -provider legacy -provider default -K "$KEY" -iv "$IV" > "$2"; }
for area in 0 1; do enc Stages/Stage.json Patch/Area${area}Stage.json; done
enc Stages/weekly.json Patch/weekly.json
rm -f Patch/commonData.ab
touch -t 201501010000 Bundle/ExternValue.txt
(cd Bundle && zip -q -X ../Patch/commonData.ab ExternValue.txt)
