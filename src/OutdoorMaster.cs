/*
 * Scene-wide singleton holding references to the outdoor landscape's managers, plus a lookup from
 * each grid plot ID to its plot, placement item and background art. The lookup is built once in
 * Awake from the inspector-assigned array.
 */
using static Landscape;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OutdoorMaster : MonoBehaviour
{
    [Serializable]
    public class PlotObjects
    {
        public Landscape.GridPlotIDs plotId;
        public PlacementItemLandscapePlot plot;
        public LandscapePlotBgArt plotArt;
    }

    public static OutdoorMaster instance;
    [SerializeField] private PlotObjects[] plotObjects;
    public LandscapeBgManager backgroundManager;
    public PlacementManagerLandscape placementManagerLandscape;
    public LandscapeGiggleTree giggleTree;
    public PinchZoom pinchZoom;
    public GameObject audioHierarchy;

    [HideInInspector] public Dictionary<Landscape.GridPlotIDs, PlotObjects> plotData = new Dictionary<GridPlotIDs, PlotObjects>();

    void Awake()
    {
        // Only one instance may be registered at a time, so a second one in the scene throws here.
        if (instance != null)
        {
            throw new UnityException("Singleton instance already exists!");
        }

        instance = this;

        // The dictionary is rebuilt here, replacing the one from the field initializer.
        plotData = new Dictionary<GridPlotIDs, PlotObjects>();
        for (int i = 0; i < plotObjects.Length; i++)
        {
            // Dictionary.Add throws on a repeated key, so each plot ID may appear only once in
            // plotObjects.
            plotData.Add(plotObjects[i].plotId, plotObjects[i]);
        }
    }

    void OnDestroy()
    {
        // The reference is cleared only if this object is the registered one, so a later instance
        // can register again.
        if (instance == this)
            instance = null;
    }
}
