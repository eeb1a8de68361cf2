using System;
using UnityEngine;
using Match3.Common;

/// <summary>
/// Отвечает за формирование флага  рода войск для окна коллекции
/// </summary>
public class HeroCollectionFlag : MonoBehaviour
{
    /// <summary>
    /// Класс, который характеризует флаг
    /// </summary>
    [Serializable]
    private class FlagClass
    {
        /// <summary>
        /// отображаемый класс
        /// </summary>
        [SerializeField]
        private HeroClass @class = HeroClass.Warrior;


        /// <summary>
        /// Раскрашенный флаг, который отвечает за состояние активный/неактивный и будет вызван для колекции.
        /// </summary>
        [SerializeField]
        private GameObject flag;


        /// <summary>
        /// Отображаемый класс из перечисления.
        /// </summary>
        public HeroClass Class
        {
            get
            {
                return @class;
            }
        }


        /// <summary>
        /// Get-свойство для раскрашенного флага, который отвечает за состояние активный/неактивный
        /// </summary>
        public GameObject Flag
        {
            get
            {
                return flag;
            }
        }
    }

    /// <summary>
    /// Массив выпадающего родов войск
    /// </summary>
    [SerializeField]
    private FlagClass[] flags;

 
    /// <summary>
    /// Метод, показывающий активный флаг, и скрывающий неактивный
    /// </summary>
        public void Build(Game.Settings.HeroSettings hero)
    {
        HeroClass heroClass = hero != null ? hero.Class : HeroClass.None;

        foreach (var flag in flags)
        {
            flag.Flag.SetActive(flag.Class.Intersects(heroClass));
        }
    }
}
