/*
 * Places callout controls next to their target elements on a canvas and sorts them into groups in
 * which placed rects do not overlap, showing one group at a time. AddOverlay puts a control on the
 * canvas; on its first Loaded it is paired with its target and positioned by CalculatePosition.
 * CalculatePosition tries Calculate and, if no spot is free, opens a new group and tries once
 * more. Calculate takes the first of five spots that fits the canvas and passes CheckPosition.
 * Draw shows only the group at IndexSubScreen, and RecalculatePosition rebuilds every group from
 * scratch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OverlaySystem
{
    public class Screen
    {
        /// <summary>
        /// Set once in the constructor from a new Guid's hash; nothing in this class reads it.
        /// </summary>
        public int Id;

        private Canvas Cnvs_Overlays;

        /// <summary>
        /// Every callout that has loaded, in load order; RecalculatePosition places them again in
        /// this order.
        /// </summary>
        private List<OverlayObject> Overlays = new List<OverlayObject>();
        /// <summary>
        /// Groups of callouts whose placed rects do not overlap. Once the constructor or
        /// RecalculatePosition has run, the list holds at least one group.
        /// </summary>
        private List<OverlayChunk> SubOverlays = new List<OverlayChunk>();
        /// <summary>
        /// Collects each rect that Calculate places; a re-render removes the callout's old rect
        /// before placing it again.
        /// </summary>
        private List<Rect> drawRects = new List<Rect>();

        /// <summary>
        /// Index into SubOverlays of the group that Draw shows; it must be below the group count or
        /// Draw throws.
        /// </summary>
        public int IndexSubScreen;

        public Screen(Canvas canvas)
        {
            Id = Guid.NewGuid().GetHashCode();
            Cnvs_Overlays = canvas;
            Subdivide();
        }

        /// <summary>
        /// A new group is empty, so the retry succeeds whenever any of the five spots fits inside
        /// the canvas. If none fits, the callout is in no group and Draw never shows it.
        /// </summary>
        private void CalculatePosition(OverlayObject overlay_object)
        {
            if (!Calculate(overlay_object))
            {
                Subdivide(overlay_object);
            }
        }

        /// <summary>
        /// Works from p1, the target's center in canvas coordinates, and the callout's rendered
        /// size, trying five spots in a fixed order: below centered, below-left, below-right, above
        /// centered and above-left. A spot first needs room inside the canvas and then a group from
        /// CheckPosition. On success the method sets the body and tail position, stores the rect,
        /// adds the callout to that group and returns true.
        /// </summary>
        private bool Calculate(OverlayObject overlay_object)
        {
            var target = overlay_object.Target;
            var overlay = overlay_object.Overlay;

            Point p1 = target.TranslatePoint(
                new Point(target.ActualWidth / 2, target.ActualHeight / 2),
                Cnvs_Overlays);

            Size s1 = overlay.RenderSize;

            double x = 0d;
            double y = 0d;

            for (int i = 0; i < 5; i++)
            {
                switch (i)
                {
                    case 0:
                        {
                            // widthScreen1 reduces to the target's left edge, which is the room to
                            // its left; widthScreen2 is the width from that edge to the canvas's
                            // right side. Example: canvas 800 by 600, target 100 by 40 centered at
                            // (400, 300), callout 200 by 100. Then 100 < 350 and 100 < 450, the
                            // room below is 600 - 320 = 280 > 100, and the rect is (300, 320, 200,
                            // 100).
                            double widthScreen1 = Cnvs_Overlays.RenderSize.Width - (Cnvs_Overlays.RenderSize.Width - (p1.X - (target.ActualWidth / 2)));
                            double widthScreen2 = Cnvs_Overlays.RenderSize.Width - (p1.X - (target.ActualWidth / 2));

                            bool widthScreen = s1.Width / 2 < widthScreen1 && s1.Width / 2 < widthScreen2;
                            
                            // The height must fit in the room below the target.
                            if (s1.Height < Cnvs_Overlays.RenderSize.Height - (p1.Y + target.ActualHeight / 2) && widthScreen)
                            {
                                x = p1.X - s1.Width / 2;
                                y = p1.Y + target.ActualHeight / 2;

                                Rect r1 = new Rect(x, y, s1.Width, s1.Height);
                                if (CheckPosition(overlay.Id, r1, out OverlayChunk chunk_set))
                                {
                                    overlay.BodyPosition = Enums.BodyPosition.Bottom;
                                    overlay.TailPosition = Enums.ArrowPositionOverlay.Middle;
                                    overlay_object.Rect = r1;

                                    if (chunk_set != null)
                                        chunk_set.OverlayObjects.Add(overlay_object);

                                    drawRects.Add(r1);

                                    return true;
                                }
                            }
                        }
                        break;
                    case 1:
                        {
                            // The callout's right edge sits on the target's center x, so its full
                            // width must be less than the target's left-edge x, and its height
                            // must fit below the target.
                            double heightScreen = Cnvs_Overlays.RenderSize.Height - (p1.Y + (target.ActualHeight / 2));
                            double widthScreen = Cnvs_Overlays.RenderSize.Width - (Cnvs_Overlays.RenderSize.Width - (p1.X - (target.ActualWidth / 2)));

                            bool h = s1.Height < heightScreen;
                            bool w = s1.Width < widthScreen;

                            if (h && w)
                            {
                                x = p1.X - s1.Width;
                                y = p1.Y + target.ActualHeight / 2;

                                Rect r1 = new Rect(x, y, s1.Width, s1.Height);
                                if (CheckPosition(overlay.Id, r1, out OverlayChunk chunk_set))
                                {
                                    overlay.BodyPosition = Enums.BodyPosition.Bottom;
                                    overlay.TailPosition = Enums.ArrowPositionOverlay.Left;
                                    overlay_object.Rect = r1;

                                    if (chunk_set != null)
                                        chunk_set.OverlayObjects.Add(overlay_object);

                                    drawRects.Add(r1);

                                    return true;
                                }
                            }
                        }
                        break;
                    case 2:
                        {
                            // The callout starts at the target's center x and extends to the
                            // right; its width is compared with the span from the target's left
                            // edge to the canvas's right side.
                            double heightScreen = Cnvs_Overlays.RenderSize.Height - (p1.Y + (target.ActualHeight / 2));
                            double widthScreen = Cnvs_Overlays.RenderSize.Width - (p1.X - (target.ActualWidth / 2));

                            bool h = s1.Height < heightScreen;
                            bool w = s1.Width < widthScreen;

                            if (h && w)
                            {
                                x = p1.X;
                                y = p1.Y + target.ActualHeight / 2;

                                Rect r1 = new Rect(x, y, s1.Width, s1.Height);
                                if (CheckPosition(overlay.Id, r1, out OverlayChunk chunk_set))
                                {
                                    overlay.BodyPosition = Enums.BodyPosition.Bottom;
                                    overlay.TailPosition = Enums.ArrowPositionOverlay.Left;
                                    overlay_object.Rect = r1;

                                    if (chunk_set != null)
                                        chunk_set.OverlayObjects.Add(overlay_object);

                                    drawRects.Add(r1);

                                    return true;
                                }
                            }
                        }
                        break;
                    case 3:
                        {
                            // heightScreen reduces to the target's top-edge y, which is the room
                            // above it; y puts the callout's bottom on that edge.
                            double heightScreen = Cnvs_Overlays.RenderSize.Height - (Cnvs_Overlays.RenderSize.Height - (p1.Y - (target.ActualHeight / 2)));
                            double widthScreen1 = Cnvs_Overlays.RenderSize.Width - (Cnvs_Overlays.RenderSize.Width - (p1.X - (target.ActualWidth / 2)));
                            double widthScreen2 = Cnvs_Overlays.RenderSize.Width - (p1.X - (target.ActualWidth / 2));

                            bool w = s1.Width / 2 < widthScreen1 && s1.Width / 2 < widthScreen2;

                            if (s1.Height < heightScreen && w)
                            {
                                x = p1.X - s1.Width / 2;
                                y = p1.Y - target.ActualHeight / 2 - s1.Height;

                                Rect r1 = new Rect(x, y, s1.Width, s1.Height);
                                if (CheckPosition(overlay.Id, r1, out OverlayChunk chunk_set))
                                {
                                    overlay.BodyPosition = Enums.BodyPosition.Upper;
                                    overlay.TailPosition = Enums.ArrowPositionOverlay.Middle;
                                    overlay_object.Rect = r1;

                                    if (chunk_set != null) 
                                        chunk_set.OverlayObjects.Add(overlay_object);

                                    drawRects.Add(r1);

                                    return true;
                                }
                            }
                        }
                        break;
                    case 4:
                        {
                            // Uses the same width test as case 1, but above the target: the bottom
                            // sits on the target's top edge and the right edge on its center x.
                            double heightScreen = Cnvs_Overlays.RenderSize.Height - (Cnvs_Overlays.RenderSize.Height - (p1.Y - (target.ActualHeight / 2)));
                            double widthScreen = Cnvs_Overlays.RenderSize.Width - (Cnvs_Overlays.RenderSize.Width - (p1.X - (target.ActualWidth / 2)));

                            bool h = s1.Height < heightScreen;
                            bool w = s1.Width < widthScreen;

                            if (h && w)
                            {
                                x = p1.X - s1.Width;
                                y = p1.Y - target.ActualHeight / 2 - s1.Height;

                                Rect r1 = new Rect(x, y, s1.Width, s1.Height);
                                if (CheckPosition(overlay.Id, r1, out OverlayChunk chunk_set))
                                {
                                    overlay.BodyPosition = Enums.BodyPosition.Upper;
                                    overlay.TailPosition = Enums.ArrowPositionOverlay.Left;
                                    overlay_object.Rect = r1;

                                    if (chunk_set != null) 
                                        chunk_set.OverlayObjects.Add(overlay_object);

                                    drawRects.Add(r1);

                                    return true;
                                }
                            }
                        }
                        break;
                }
            }
            // Reached when no spot has both room in the canvas and a free group; nothing is
            // recorded then.
            return false;
        }

        /// <summary>
        /// Returns true with the first group that is empty or has no placed rect overlapping the
        /// new one; a group with an overlap is passed over for the next. Edges that only touch
        /// count as overlap, because the tests use &lt;= and &gt;=. Any exception gives false and a
        /// null group.
        /// </summary>
        private bool CheckPosition(int id, Rect rect, out OverlayChunk chunk_set)
        {
            try
            {
                chunk_set = null;
                OverlayRect overlay_rect = new OverlayRect(rect);
                foreach (var chunk in SubOverlays)
                {
                    // An empty group is taken at once, even if a later group would also have room.
                    if (chunk.OverlayObjects.Count == 0)
                    {
                        chunk_set = chunk;
                        return true;
                    }
                    else
                    {
                        bool overlaps = false;
                        foreach (var overlay_object in chunk.OverlayObjects)
                        {
                            OverlayRect or = new OverlayRect(overlay_object.Rect);
                            if (or.First.X <= overlay_rect.Second.X)
                            {
                                if (or.Second.X >= overlay_rect.First.X)
                                {
                                    if (or.First.Y <= overlay_rect.Second.Y)
                                    {
                                        if (or.Second.Y >= overlay_rect.First.Y)
                                        {
                                            overlaps = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (!overlaps)
                        {
                            chunk_set = chunk;
                            return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                chunk_set = null;
                return false;
            }
        }

        /// <summary>
        /// A new OverlayChunk has no list, so one is created before the group joins SubOverlays.
        /// With an overlay, it calls Calculate directly rather than CalculatePosition, so a second
        /// failure adds no further group.
        /// </summary>
        private void Subdivide(OverlayObject overlay = null)
        {
            OverlayChunk chunk = new OverlayChunk();

            if (chunk.OverlayObjects == null)
                chunk.OverlayObjects = new List<OverlayObject>();

            SubOverlays.Add(chunk);

            if (overlay != null)
                Calculate(overlay);
        }

        /// <summary>
        /// Calculate reads RenderSize, which WPF sets during layout, so the control goes onto the
        /// canvas now and positioning waits for its Loaded event.
        /// </summary>
        public void AddOverlay(FrameworkElement target, OverlayControl overlay)
        {
            overlay.Loaded += (sender, args) =>
            {
                // Loaded fires again each time Draw re-adds the control; it is added and hooked once.
                if (Overlays.Exists(o => o.Overlay == overlay))
                    return;

                OverlayObject overlay_object = new OverlayObject(target, overlay);
                Overlays.Add(overlay_object);

                CalculatePosition(overlay_object);

                // Each render takes the callout out of its group and places it again.
                overlay.OnControlRender += () => 
                {
                    // Removing from a group that does not hold the callout has no effect;
                    // drawRects.Remove drops the first rect equal to the old one.
                    SubOverlays.ForEach(chunk => chunk.OverlayObjects.Remove(overlay_object));
                    drawRects.Remove(overlay_object.Rect);
                    CalculatePosition(overlay_object);
                };                

                overlay.Visibility = Visibility.Visible;
            };

            overlay.Visibility = Visibility.Visible;
            Cnvs_Overlays.Children.Add(overlay);
        }

        /// <summary>
        /// Clearing the canvas removes every callout outside the chosen group. Each shown callout
        /// is placed at its rect, with the left side shifted by the control's MarginTailCenter.
        /// </summary>
        public void Draw()
        {
            var sub_overlay = SubOverlays[IndexSubScreen];

            Cnvs_Overlays.Children.Clear();
            foreach (var overlay_object in sub_overlay.OverlayObjects)
            {
                Canvas.SetLeft(overlay_object.Overlay, overlay_object.Rect.X + overlay_object.Overlay.MarginTailCenter);
                
                Canvas.SetTop(overlay_object.Overlay, overlay_object.Rect.Y);
                
                overlay_object.Overlay.Visibility = Visibility.Visible;
                Cnvs_Overlays.Children.Add(overlay_object.Overlay);
            }
        }

        /// <summary>
        /// Starts over with one empty group and no rects, clears each callout's rect, and places
        /// the callouts in Overlays order, so earlier callouts take earlier groups. Draw runs after
        /// each placement; with no callouts it is not called and the canvas keeps its children.
        /// </summary>
        public void RecalculatePosition()
        {
            drawRects = new List<Rect>();
            SubOverlays = new List<OverlayChunk>();
            Subdivide();

            foreach (var overlay_object in Overlays)
            {
                overlay_object.Rect = new Rect();
                CalculatePosition(overlay_object);
                Draw();
            }
        }
    }
}
