using System;
using System.Collections.Generic;
using Elsarex.Framework;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Game.Settings {

    public sealed class LoaderCaller : ControllerSingletonAbstract<LoaderCaller> {

        public LoaderCaller() { }

        protected override void Awake() {
            base.Awake();
            Load();
        }

        public void Load() {

            // list with all assests, that will be send to deserializer
            List<string> assets = new List<string>();

            if (Configs.IsEmpty) {
                LoadFromResources(assets, "base");
            } else {
                // load base settings from Configs
                assets.AddRange(Configs.BaseConfigs);
                // load event settings (if any) from Configs
                assets.AddRange(Configs.Events);
            }

            // because config data for events loads from Configs ScriptableObject
            // in runtime it don't allow to load *.json files in the project
            Loader.ReadDB(assets.ToArray());

            Debug.LogF("Heroes count: " + HeroSettings.Count);
            Debug.LogF("Portal pool count: " + PortalPoolSettings.Count);
            Debug.LogF("Daily bonus pool count: " + DailyBonusPoolSettings.Count);
        }

        public static void LoadFromResources(List<string> assets, string dirName) {
            // base settings loading from *.json files in Resources
            // it exists in editor mode or if SDK running without Configs.asset
            TextAsset[] assetsFromResources = Resources.LoadAll<TextAsset>(dirName);
            foreach (var asset in assetsFromResources) {
                var filename = asset.name;
                Debug.Log("Config " + asset.name + " loaded from " + dirName + " directory");
                try {
                    if (asset.name == "dailyBonus") {
                        Debug.Log("[DEBUG]: LoaderCaller::LoadFromResources - assets.name = " + asset.name);
                    }
                    assets.Add(asset.text);
                }
                catch (Exception ex) {
                    Debug.LogError("Can't load: " + filename + ". Exception: " + ex);
                    continue;
                }
            }
        }

        public static void LoadFromFile(List<string> assets, string fileName) {
            // event settings loading from *.json files in Resources raw dir
            // it exists in editor mode or if SDK running without Configs.asset
            try {
                TextAsset rawAsset = Resources.Load<TextAsset>(fileName);
                assets.Add(rawAsset.text);
            }
            catch (Exception ex) {
                Debug.LogError("Can't load: " + fileName + ". Exception: " + ex);
            }
        }

    }

}
