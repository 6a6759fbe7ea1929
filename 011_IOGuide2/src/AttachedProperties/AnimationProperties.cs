/*
 * Attached boolean properties that start and stop an endless rotation on a RotateTransform.
 * IsSpinning moves the angle in 12 jumps of 30 degrees, while IsSmoothSpinning sweeps it
 * continuously from 0 to 360. Each change callback acts only when the target object is a
 * RotateTransform; on any other object the value is stored but nothing animates. Both properties
 * drive the same Angle property, so turning one on replaces the other's animation, and turning
 * either off removes whatever animation is running.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IOGuide2.AttachedProperties
{
    /// <summary>
    /// Animation添付プロパティ集合クラス。
    /// </summary>
    public static class AnimationProperties
    {
        /// <summary>
        /// Length of one full turn in milliseconds for both animations. The stepped version divides
        /// it by 12 in integer arithmetic, so each step lasts 83 ms, the last key sits at 913 ms,
        /// and the final frame is held for the remaining 87 ms.
        /// </summary>
        private const int DURATION = 1000;

        /// <summary>
        /// 回転アニメーション制御用の添付プロパティ定義。
        /// </summary>
        public static readonly DependencyProperty IsSpinningProperty =
            DependencyProperty.RegisterAttached(
                nameof(IsSpinningProperty).Replace("Property", string.Empty),
                typeof(bool),
                typeof(AnimationProperties),
                new PropertyMetadata(false, new PropertyChangedCallback(OnIsSpinningChanged)));

        /// <summary>
        /// 回転アニメーション制御用の添付プロパティ設定。
        /// </summary>
        public static void SetIsSpinning(UIElement element, bool value)
        {
            element.SetValue(IsSpinningProperty, value);
        }

        /// <summary>
        /// 回転アニメーション制御用の添付プロパティ取得。
        /// </summary>
        public static bool GetIsSpinning(UIElement element)
        {
            return (bool)element.GetValue(IsSpinningProperty);
        }

        /// <summary>
        /// 回転アニメーション制御用の添付プロパティ定義。
        /// </summary>
        public static readonly DependencyProperty IsSmoothSpinningProperty =
            DependencyProperty.RegisterAttached(
                nameof(IsSmoothSpinningProperty).Replace("Property", string.Empty),
                typeof(bool),
                typeof(AnimationProperties),
                new PropertyMetadata(false, new PropertyChangedCallback(OnIsSmoothSpinningChanged)));

        /// <summary>
        /// 回転アニメーション制御用の添付プロパティ設定。
        /// </summary>
        public static void SetIsSmoothSpinning(UIElement element, bool value)
        {
            element.SetValue(IsSmoothSpinningProperty, value);
        }

        /// <summary>
        /// 回転アニメーション制御用の添付プロパティ取得。
        /// </summary>
        public static bool GetIsSmoothSpinning(UIElement element)
        {
            return (bool)element.GetValue(IsSmoothSpinningProperty);
        }

        /// <summary>
        /// Runs on every change of IsSpinning and does nothing unless the object is a
        /// RotateTransform.
        /// </summary>
        private static void OnIsSpinningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RotateTransform rotateTransform)
            {
                if (e.NewValue is bool value)
                {
                    if (value)
                    {
                        var anime = new DoubleAnimationUsingKeyFrames();
                        anime.Duration = new Duration(TimeSpan.FromMilliseconds(DURATION));
                        anime.RepeatBehavior = RepeatBehavior.Forever;

                        // Twelve segments give 360 / 12 = 30 degrees per step, so the key angles
                        // are 0, 30, …, 330. Since 360 is never a key, the loop wraps from 330
                        // back to 0 without showing the same position twice.
                        var seg = 12;
                        var step = 360 / seg;
                        var duration = DURATION / seg;

                        for (int i = 0; i < seg; i++)
                        {
                            // Discrete key frames make the angle jump at each key time instead of
                            // interpolating, which produces the ticking look.
                            anime.KeyFrames.Add(new DiscreteDoubleKeyFrame(step * i, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(duration * i))));
                        }

                        // BeginAnimation replaces any animation already running on Angle, so
                        // setting true twice does not stack two rotations.
                        rotateTransform.BeginAnimation(RotateTransform.AngleProperty, anime);
                    }
                    else
                    {
                        // Passing null removes the running animations, and Angle returns to its
                        // non-animated base value.
                        rotateTransform.BeginAnimation(RotateTransform.AngleProperty, null);
                    }
                }
            }
        }

        /// <summary>
        /// IsSmoothSpinning添付プロパティ変更通知イベントハンドラ。
        /// </summary>
        private static void OnIsSmoothSpinningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RotateTransform rotateTransform)
            {
                if (e.NewValue is bool value)
                {
                    if (value)
                    {
                        // This is a linear sweep from 0 to 360. Because 360 and 0 are the same
                        // orientation, the repeat restarts without a visible jump.
                        var anime = new DoubleAnimation
                        {
                            Duration = new Duration(TimeSpan.FromMilliseconds(DURATION)),
                            From = 0,
                            To = 360,
                            RepeatBehavior = RepeatBehavior.Forever,
                        };
                        rotateTransform.BeginAnimation(RotateTransform.AngleProperty, anime);
                    }
                    else
                    {
                        rotateTransform.BeginAnimation(RotateTransform.AngleProperty, null);
                    }
                }
            }
        }
    }
}
