/*
 * Holds a table of rune curve assets keyed by type and builds evaluators from them through one
 * shared instance.
 */
using System;
using UnityEngine;

public class CubicCurvesManager : ScriptableObject
{

    private static CubicCurvesManager instance;

    public static CubicCurvesManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Uses a copy of the first asset that Resources.LoadAll finds, so runtime changes
                // do not touch the asset. At least one such asset must exist, because an empty
                // result makes the [0] index throw.
                instance = Instantiate(Resources.LoadAll<CubicCurvesManager>(string.Empty)[0]);
            }

            return instance;
        }
    }

    [SerializeField]
    private BaseRuneCurveInfo[] baseRuneCurves;

    public CubicCurve.Evaluator BuildBaseRuneCurveByType(BaseRuneCurveType type,
                                                           Vector2 startPoint,
                                                           Vector2 endPoint,
                                                           Vector2 scale)
    {
        foreach (BaseRuneCurveInfo i in baseRuneCurves)
        {
            if (i.type == type) return i.curve.BuildEvaluatorWithStartEndPoint(startPoint, endPoint, scale);
        }

        // Returns null when no entry has the given type; if several entries share a type, the
        // first one wins.
        return null;
    }

    public enum BaseRuneCurveType
    {
        Simple
    }

    [Serializable]
    public class BaseRuneCurveInfo
    {

        public BaseRuneCurveType type;
        public CubicCurve curve;

    }

}
