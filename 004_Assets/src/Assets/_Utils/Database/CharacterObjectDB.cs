/*
 * Supplies the editor's character list. The static constructor opens a SQLite connection and
 * starts a single asynchronous asset bundle load. When that load completes, it builds one sample
 * CharacterObject with a preview thumbnail. Until then GetCharacters returns an empty list.
 */
using SQLite4Unity3d;
using System.Collections.Generic;
using UnityEngine;
using v3dCharacter.Character;

/// <summary>
/// 负责加载角色信息及缩略图
/// </summary>
public static class CharacterObjectDB
{
    static SQLiteConnection Conn;
    static CharacterObject sample;
    static CharacterObjectDB()
    {
        Conn = new SQLiteConnection("Data_RT/characters.db", false);
        Initial();
    }

    internal static void Initial()
    {
        // runinit stops the bundle from being loaded twice when Initial is also called directly.
        if (runinit) return;
        runinit = true;

        Debug.Log("init CO-DB");

        AssetBundleCreateRequest bundle = AssetBundle.LoadFromFileAsync("abc");
        bundle.completed += delegate (AsyncOperation ao)
        {
            AssetBundle asset = bundle.assetBundle;

            GameObject chara3 = asset.LoadAsset<GameObject>("character");

            // Takes the first CharacterDataObject; the indexer throws if the bundle holds none.
            CharacterDataObject datas = asset.LoadAllAssets<CharacterDataObject>()[0];

            sample = new CharacterObject()
            {
                m_data_obj = CrateCharacterData(datas),
                Character = chara3,
                thumbnail = CreateThumbnail(chara3)
            };

            // false unloads the bundle but keeps the assets already loaded, which the sample still
            // references.
            asset.Unload(false);
        };
    }

    private static Texture2D CreateThumbnail(GameObject chara)
    {
        return RuntimePreviewGenerator.GenerateModelPreview(chara.transform, 128, 128, false);
    }

    private static CharacterDataObject CrateCharacterData(CharacterDataObject v3DUObject)
    {
        return v3DUObject;
    }

    private static bool runinit;

    internal static List<CharacterObject> GetCharacters()
    {
        if (sample == null) return new List<CharacterObject>();
        return new List<CharacterObject>() { sample };
    }
}
