/*
 * A radial menu: a central main button ringed by pie slices, one for each sub node of the current
 * navigation item, with divider lines between them. Each navigation item change rebuilds the
 * slices at equal angles and records each slice's end angle. Every LeanTouch tap goes to
 * SelectPie, which uses the distance from the center to press the main button, and the angle to
 * select a slice. Show and hide animate the items one after another, with Interacteble blocking
 * input until the sequence ends.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Lean.Touch;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Views.Navigation;
using BraviLor.Scripts.Views.Navigation.Circular;
using Shapes;
using UnityEngine;

public class CircularFloatingNavigation : FloatingNavigationBase
{
    /// <summary>
    /// Closed: width and height equal innerRadius; otherwise both equal the outer diameter.
    /// </summary>
    protected override Vector2 Size => NavigationLevel == NavigationLevel.Closed ? new Vector2(innerRadius, innerRadius) : new Vector2(outerRadius * 2, outerRadius * 2);
    protected override Vector2 Position
    {
        get => _rectTransform.anchoredPosition;
        set => _rectTransform.anchoredPosition = value;
    }
    
    public CircularNavigationItem prefab;
    public RectTransform parent;

    public CircularNavigationMainButton mainButton;
    public Line linePrefab;
    public RectTransform lineParent;
    
    public float innerRadius;
    public float innerGap = 10f;
    public float outerRadius;
    public float iconDistance;
    
    public bool showIcons = false;

    [Header("Transition Settings"), Space(10f)]
    public float delayTime = 0.01f;
    public float transitionTime = 0.2f;
    public Ease transitionEase = Ease.OutExpo;
    
    private readonly List<CircularNavigationItem> _activeItems = new List<CircularNavigationItem>();
    private readonly List<Line> _lines = new List<Line>();

    /// <summary>
    /// End angle of each slice in degrees, counted counterclockwise from +x; e.g. 4 sub nodes give
    /// 90, 180, 270, 360.
    /// </summary>
    private float[] _angleList;
    private int _sliceCount;
    
    protected override void Awake()
    { 
        _rectTransform = GetComponent<RectTransform>();
        
        mainButton.OnClick += OnNavigationMainButtonDown;

        // Global tap hook, so taps anywhere reach SelectPie; it is removed in OnDestroy.
        LeanTouch.OnFingerTap += OnFingerTap;

        // The main button is drawn innerGap smaller than innerRadius, which leaves a visible ring
        // before the slices.
        mainButton.SetRadius(innerRadius - innerGap);
        
        // The collider covers the whole outer ring.
        GetComponent<CircleCollider2D>().radius = outerRadius;
    }

    private void OnDestroy()
    {
        LeanTouch.OnFingerTap -= OnFingerTap;
    }
    
    protected override void OnThemeChange(MenuTheme currentTheme)
    {
        Debug.Log("OnThemeChange");
        
        base.OnThemeChange(currentTheme);
        
        mainButton.SetTheme(currentTheme);
        
        foreach (var item in _activeItems)
        {
            item.SetTheme(currentTheme);
        }
    }

    protected override void OnLevelChange(NavigationLevel level)
    {
        mainButton.SetNavigationLevel(level);
    }

    protected override void OnNavigationItemChange(NavigationItem navigationItem)
    {
        Debug.Log("OnNavigationItemChange");
        _sliceCount = navigationItem.SubNodes.Count;

        // Old slices and lines are destroyed before the new set is built.
        if (_activeItems.Count > 0) ClearMenu();

        var angleCounter = 0f;
        _angleList = new float[_sliceCount];
        // Equal share per slice; e.g. 3 sub nodes give 120°.
        var angle = 360f / _sliceCount;
    
        // Normalizes to [0,360); a single sub node gives 360, which wraps to 0 and is reset to 360
        // so one slice fills the ring.
        angle = (angle + 360) % 360;
        if (angle == 0) angle = 360f;
    
        for (int i = 0; i < _sliceCount; i++)
        {
            var item = CreateItem();
        
            item.SetRadius(innerRadius, outerRadius, this);
            item.SetTheme(CurrentTheme);
            item.SetData(navigationItem.SubNodes[i]);
            item.SetAngles(angleCounter, angle);
            
            var line = CreateLine();
            // Each line sits at the end edge of its slice; with 120° slices, the lines sit at 120,
            // 240 and 360.
            line.transform.rotation = Quaternion.Euler(0f,0f, angle + angleCounter);
            
            angleCounter += angle;
            // Stored after the increment, so each entry is the slice's end angle, which SelectPie
            // relies on.
            _angleList[i] = angleCounter;

            item.ToggleIcon(showIcons);

            _activeItems.Add(item);
        }

        Interacteble = true;
    }
    protected override void OnNavigationMainButtonDown()
    {
        if (Interacteble) base.OnNavigationMainButtonDown();


    }

    private void OnFingerTap(LeanFinger finger)
    {
        SelectPie(finger.ScreenPosition);
    }
    
    public override async UniTask ShowMenu()
    {
        // The base show runs unawaited while the items here animate in turn.
        base.ShowMenu().Forget();

        Interacteble = false;

        for (int i = 0; i < _activeItems.Count; i++)
        {
            _activeItems[i].Show(transitionTime, transitionEase, CancellationTokenSource.Token).Forget();
            // If the shared token is cancelled, the rest of the items are not shown and
            // Interacteble is not restored by this method.
            await UniTask.Delay(TimeSpan.FromSeconds(delayTime), cancellationToken: CancellationTokenSource.Token);
            if (CancellationTokenSource.Token.IsCancellationRequested)
                return;
        }
        Interacteble = true;
    }
    
    public override async UniTask HideMenu()
    {
        base.HideMenu().Forget();

        Interacteble = false;
        
        // Items are hidden in reverse order, and items already inactive are skipped, so no delay
        // is spent on them.
        for (int i = _activeItems.Count - 1; i >= 0; i--)
        {
            var item = _activeItems[i];
        
            if (!item.gameObject.activeSelf) 
                continue;
            
            item.Hide(transitionTime, transitionEase, CancellationTokenSource.Token).Forget();
            await UniTask.Delay(TimeSpan.FromSeconds(delayTime), cancellationToken: CancellationTokenSource.Token);
            if (CancellationTokenSource.Token.IsCancellationRequested)
                return;
        }
        
        Interacteble = true;
    }
    
    public void SelectPie(Vector2 inputScreenPosition)
    {
        if (!Interacteble) return;
        
        var center = _rectTransform.anchoredPosition;
        var dist = Vector3.Distance(inputScreenPosition, center);

        // Taps inside innerRadius press the main button at any navigation level.
        if (dist < innerRadius)
        {
            mainButton.OnPointerDown(null);
        }
        else if (NavigationLevel != NavigationLevel.Closed)
        {
            var dir = inputScreenPosition - center;
            var angle = 360f / _angleList.Length;
            if (dist >= innerRadius && dist < outerRadius)
            {
                float inputAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                // Atan2 returns −180..180; the shift maps this to 0..360, matching _angleList.
                inputAngle = (inputAngle + 360) % 360;
            
                for (int i = 0; i < _angleList.Length; i++)
                {
                    var rot = _angleList[i] - inputAngle;
                    // A slice is selected when the tap lies within its span (end − angle, end];
                    // e.g. with 4 slices, a tap at 100° gives 180−100=80 for slice 1, so slice 1
                    // is selected, while slice 0 gets −10 and is not.
                    if (rot > 0 && rot <= angle)
                    {
                        _activeItems[i].Select(true);
                    }
                    else
                    {
                        _activeItems[i].Select(false);
                    }
                }
            }
            else
            {
                // Taps beyond outerRadius clear the selection.
                foreach (var item in _activeItems)
                {
                    item.Select(false);
                }
            }
        }
    }
    
    private void ClearMenu()
    {
        foreach (var item in _activeItems)
        {
            // DestroyImmediate removes the old objects at once, before new ones are created under
            // the same parents in the same call.
            DestroyImmediate(item.gameObject);
        }

        foreach (var line in _lines)
        {
            DestroyImmediate(line.gameObject);
        }

        _lines.Clear();
        _activeItems.Clear();
    }
    
    private CircularNavigationItem CreateItem()
    {
        var item = Instantiate(prefab, parent);
        item.OnSelected += OnNavigationItemDown;
        return item;
    }

    private Line CreateLine()
    {
        var line = Instantiate(linePrefab, lineParent);
        // Lines run along +x from the inner to the outer radius; the rotation set in
        // OnNavigationItemChange turns each one into place.
        line.Start = new Vector3(innerRadius,0,0);
        line.End = new Vector3(outerRadius,0,0);
 
        _lines.Add(line);
        return line;
    }
    
    /// <summary>
    /// Inspector edits reapply the radii and icon visibility to the existing items and the main
    /// button.
    /// </summary>
    private void OnValidate()
    {
        foreach (var item in _activeItems)
        {
            item.SetRadius(innerRadius, outerRadius, this);
            item.ManualUpdate();
            item.ToggleIcon(showIcons);
        }

        mainButton.SetRadius(innerRadius - innerGap);
    }
}
