/*
 * Shows a borderless About window. A drawable paints a background image scaled to the window size,
 * and a centred layout over it shows the title, a web link, the assembly version and a trademark
 * line. A click anywhere closes the window, except a click on the link, which opens the web page
 * and keeps the window open through a shared flag. A static helper reads the link timestamp from
 * the assembly file.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Reflection;

namespace AntFarmGH.UI
{
    internal class AboutDialog : Dialog
    {
        int dialogWidth;
        int dialogHeight;        
        /// <summary>
        /// Set by the link's MouseDown handler and read and reset by the window's MouseDown
        /// handler; this is how a link click is kept from closing the window.
        /// </summary>
        bool isLinkMouseDown;

        internal AboutDialog() {
            dialogWidth = 500;
            dialogHeight = 200;
            isLinkMouseDown = false;
            

            var assembly = Assembly.GetExecutingAssembly();

            this.Height = dialogHeight;
            this.Width = dialogWidth;
            // With no title bar or border, the mouse-down handler wired at the end of the
            // constructor is what closes the window.
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;

            Drawable drawable = new Drawable();
            // The background is rebuilt on every paint. The resource is resized into a 500 by 200
            // System.Drawing bitmap, encoded to bytes with ImageConverter, and decoded into an Eto
            // bitmap drawn from the top-left corner. Both bitmaps are disposed when the handler
            // ends.
            drawable.Paint += (object sender, PaintEventArgs e) => {
                using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(AntFarmGH.Properties.Resources.gh_antfarm, new System.Drawing.Size(dialogWidth, dialogHeight));

                System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
                byte[] imgData = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
                using Image image = new Eto.Drawing.Bitmap(imgData);

                e.Graphics.DrawImage(image, new PointF(0, 0));
            };

            // Starts as 70% opacity black. The enter and leave handlers switch it to full opacity
            // with an underline and back, so the label looks like a hyperlink on hover.
            var webLinkLabel = new Label()
            {                
                Text = "lorravan.design",
                Font = Fonts.Sans(12.0f),
                TextColor = new Color(Eto.Drawing.Colors.Black, 0.7f),
                BackgroundColor = Colors.Transparent,
            };

            webLinkLabel.MouseEnter += OnWebLinkLabelMouseEnter;
            webLinkLabel.MouseLeave += OnWebLinkLabelMouseLeave;
            webLinkLabel.MouseDown += OnWebLinkLabelMouseDown;
            // Padding (left 20, top 20, right 30, bottom 2) and zero spacing place the text stack
            // over the background image.
            var layout = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Bottom,
                BackgroundColor = Colors.Transparent,
                Orientation = Orientation.Vertical,
                Padding = new Padding(20, 20, 30, 2),
                Spacing = 0,
                Items =
                {
                    new StackLayout
                    {
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        BackgroundColor = Colors.Transparent,
                        Orientation = Orientation.Horizontal,
                        Padding = new Padding(0),
                        Spacing = 0,
                        Items =
                        {
                            new StackLayoutItem(new Label()
                            {
                                Text = "AntFarm",
                                Font = Fonts.Sans(20.0f),
                                TextColor = new Color(Eto.Drawing.Colors.Black, 0.7f),
                            }, false),
                            new StackLayoutItem(new Label()
                            {
                                Text = "®",
                                Font = Fonts.Sans(8.0f),
                                TextColor = new Color(Eto.Drawing.Colors.Black, 0.7f),
                            }, false)
                        },
                    },
                    new StackLayoutItem(new StackLayout
                    {
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        BackgroundColor = Colors.Transparent,
                        Items =
                        {
                            new StackLayoutItem(webLinkLabel, false)
                        }
                    }, false),
                    new StackLayoutItem(new Label{Height = 20}, false),
                    new StackLayoutItem(new StackLayout
                    {
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        BackgroundColor = Colors.Transparent,
                        Orientation = Orientation.Vertical,
                        Padding = new Padding(0),
                        Spacing = 0,
                        Items =
                        {
                            new StackLayoutItem(new Label()
                            {
                                Text =  $"Build {assembly.GetName().Version.ToString()}",
                                Font = Fonts.Sans(10.0f),
                                TextColor = new Color(Eto.Drawing.Colors.Black, 0.7f),
                            }, false)
                        },
                    },true),
                    new Label()
                    {
                        Text =  "Rhinoceros is a registered trademark of Robert McMeel && Associates",
                        Font = Fonts.Sans(8.0f),
                        TextColor = new Color(Eto.Drawing.Colors.Black, 0.7f),
                    }
                }
            };
            drawable.Content = layout;
            Content = drawable;
            MouseDown += OnMouseDown;
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // A click anywhere closes the dialog unless the link handler set the flag. The flag is
            // cleared either way, so the next ordinary click closes the dialog.
            if (!isLinkMouseDown)
            {
                Close();
            }
            isLinkMouseDown = false;
        }
        private void OnWebLinkLabelMouseEnter(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            if(label != null)
            {
                // The leave handler restores the 0.7 alpha and the plain 12-point font set in the
                // constructor.
                label.TextColor = new Color(Eto.Drawing.Colors.Black, 1.0f);
                label.Font = Fonts.Sans(12, FontStyle.None, FontDecoration.Underline);
            }
        }
        private void OnWebLinkLabelMouseLeave(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            if(label != null)
            {
                label.TextColor = new Color(Eto.Drawing.Colors.Black, 0.7f);
                label.Font = Fonts.Sans(12);
            }
        }
        private void OnWebLinkLabelMouseDown(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            if (label != null)
            {
                // The flag is set before the launch so the window's mouse-down handling leaves the
                // dialog open. UseShellExecute passes the address to the operating system's
                // default handler instead of starting it as an executable.
                isLinkMouseDown = true;
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://lorravan.design/antfarm.html") { UseShellExecute = true });
            }
        }
        /// <summary>
        /// Returns the link time stored in the assembly's PE header, converted to the target time
        /// zone, or to the local zone when target is null.
        /// </summary>
        public static DateTime GetLinkerTime(Assembly assembly, TimeZoneInfo target = null)
        {
            var filePath = assembly.Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;

            // Only the first 2048 bytes are read, so the header offset plus 12 must fall inside
            // that buffer or BitConverter.ToInt32 throws.
            var buffer = new byte[2048];

            using (var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                stream.Read(buffer, 0, 2048);

            // The 32-bit value at byte 60 gives the start of the PE header, and the timestamp sits
            // 8 bytes past it. For example, an offset of 128 means bytes 136 to 139 are read.
            var offset = BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            var secondsSince1970 = BitConverter.ToInt32(buffer, offset + c_LinkerTimestampOffset);
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // The stamp counts seconds since the Unix epoch in UTC. For example, 86400 gives one
            // day after the epoch, before the time zone conversion.
            var linkTimeUtc = epoch.AddSeconds(secondsSince1970);

            var tz = target ?? TimeZoneInfo.Local;
            var localTime = TimeZoneInfo.ConvertTimeFromUtc(linkTimeUtc, tz);

            return localTime;
        }
    }
}
