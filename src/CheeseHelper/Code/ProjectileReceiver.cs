using Microsoft.Xna.Framework;
using Monocle;
using FMOD.Studio;
using Celeste.Mod.Entities;
using System.Linq;

namespace Celeste.Mod.CheeseHelper.Code

{
    [Tracked(false)]
    [CustomEntity(new string[]
    {
        "CheeseHelper/ProjectileReceiver"
    })]
    public class ProjectileReceiver : Solid
    {
        // Token: 0x06000238 RID: 568 RVA: 0x0003E480 File Offset: 0x0003C680
        public ProjectileReceiver(EntityData data, Vector2 offset) : base(data.Position + offset, 16f, 16f, false)
        {
            OnDashCollide = new DashCollision(OnDashed);
            this.receiveDir = data.Attr("rcv_dir", "Up");
            this.flag = data.Attr("flag", "Brainz");
            this.angle = data.Float("angle", 0f);
            this.angleD = data.Float("angleD", 0f);
            this.useTwoEnds = data.Bool("useTwoEnds", false);
            base.Collider = new Hitbox(16f, 16f, -8f, -8f);

            switch (this.receiveDir)
            {
                case "Up":
                    rcv_angle = 90f;
                    this.rcv_str = "U";
                    break;
                case "Down":
                    rcv_angle = 270f;
                    this.rcv_str = "D";
                    break;
                case "Left":
                    rcv_angle = 0f;
                    this.rcv_str = "L";
                    break;
                case "Right":
                    rcv_angle = 180f;
                    this.rcv_str = "R";
                    break;
            }

            Add(this.chargeSfx = new SoundSource());
            texture = GFX.Game[string.Concat("Zenravio/MountSteep/gnomepuzzle/receiver/", this.rcv_str, this.sht_A, this.sht_B)];
        }


        // Token: 0x06000239 RID: 569 RVA: 0x00006B46 File Offset: 0x00004D46
        private DashCollisionResults OnDashed(Player player, Vector2 direction)
        {
            this.Attack(-direction);
            return DashCollisionResults.NormalCollision;
        }

        // Token: 0x0600023A RID: 570 RVA: 0x00006B65 File Offset: 0x00004D65
        public override void Update()
        {
            base.Update();
        }


        public void OnReceive()
        {
            switch (pitch)
            {
                case 1:
                    Audio.Play("event:/Zenravio/sounds/rcv_ding", base.Center);
                    break;
                case 2:
                    Audio.Play("event:/Zenravio/sounds/rcv_ding2", base.Center);
                    break;
                case 3:
                    Audio.Play("event:/Zenravio/sounds/rcv_ding3", base.Center);
                    break;
                case 4:
                    Audio.Play("event:/Zenravio/sounds/rcv_ding4", base.Center);
                    break;
            }

            if (string.IsNullOrWhiteSpace(flag))
            {
                base.Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this, base.Center + Calc.Rotate(new Vector2(8f, 0f), Calc.ToRad(angle)), Calc.ToRad(angle), "" + angle, this.pitch + 1, false));
                if (useTwoEnds) base.Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this, base.Center + Calc.Rotate(new Vector2(8f, 0f), Calc.ToRad(angleD)), Calc.ToRad(angleD), "" + angleD, this.pitch + 1, false));
            }
            else
            {
                (base.Scene as Level).Session.SetFlag(this.flag, true);
            }
        }


        // Token: 0x0600023C RID: 572 RVA: 0x0003E858 File Offset: 0x0003CA58
        public override void Render()
        {
            //|@ - - - - - - - - - - - @|
            //| LOADING RELEVANT ARROW |
            //|@ - - - - - - - - - - - @|

            if (string.IsNullOrWhiteSpace(flag))
            {
                float num = rcv_angle;
                if (num == 0)
                {
                    rcv_str = "L";
                }
                else if (num == 90)
                {
                    rcv_str = "U";
                }
                else if (num == 180)
                {
                    rcv_str = "R";
                }
                else if (num == 270)
                {
                    rcv_str = "D";
                }

                float num2 = angle;
                if (num2 == 0)
                {
                    sht_A = "R";
                }
                else if (num2 == 90)
                {
                    sht_A = "D";
                }
                else if (num2 == 180)
                {
                    sht_A = "L";
                }
                else if (num2 == 270)
                {
                    sht_A = "U";
                }

                if (useTwoEnds)
                {
                    float num3 = angleD;
                    if (num3 == 0)
                    {
                        sht_B = "R";
                    }
                    else if (num3 == 90)
                    {
                        sht_B = "D";
                    }
                    else if (num3 == 180)
                    {
                        sht_B = "L";
                    }
                    else if (num3 == 270)
                    {
                        sht_B = "U";
                    }
                }
                else
                {
                    sht_B = "N";
                }
                texture = GFX.Game[string.Concat("Zenravio/MountSteep/gnomepuzzle/receiver/", this.rcv_str, this.sht_A, this.sht_B)];
            }
            else
            {
                {
                    float num = rcv_angle;
                    if (num == 0)
                    {
                        rcv_str = "L";
                    }
                    else if (num == 90)
                    {
                        rcv_str = "U";
                    }
                    else if (num == 180)
                    {
                        rcv_str = "R";
                    }
                    else if (num == 270)
                    {
                        rcv_str = "D";
                    }

                    texture = GFX.Game["Zenravio/MountSteep/gnomepuzzle/receiver/FLAG" + this.rcv_str];
                }
            }
            texture.DrawCentered(Position);
            base.Render();
        }


        // Token: 0x0600023E RID: 574 RVA: 0x0003EB30 File Offset: 0x0003CD30
        public void Attack(Vector2 direction)
        {
            if (string.IsNullOrWhiteSpace(this.flag))
            {
                Audio.Play("event:/game/06_reflection/crushblock_activate", base.Center);
                if (rcv_angle != 270) rcv_angle += 90; else rcv_angle = 0;
                if (angle != 270) angle += 90; else angle = 0;
                if (useTwoEnds) if (angleD != 270) angleD += 90; else angleD = 0;
            }
        }

        // Token: 0x06000240 RID: 576 RVA: 0x0003EDEB File Offset: 0x0003CFEB
        public override void Removed(Scene scene)
        {
            base.Removed(scene);
        }

        // Token: 0x04000704 RID: 1796
        public string receiveDir;

        // Token: 0x04000705 RID: 1797
        public float rcv_angle;

        // Token: 0x04000706 RID: 1798
        public float angle;

        // Token: 0x04000707 RID: 1799
        public float angleD;

        // Token: 0x04000708 RID: 1800
        public bool useTwoEnds;

        // Token: 0x04000709 RID: 1801
        public string flag;

        

        // Token: 0x0400070A RID: 1802
        private SoundSource chargeSfx;

        // Token: 0x0400070B RID: 1803
        private string rcv_str;

        // Token: 0x0400070C RID: 1804
        private string sht_A;

        // Token: 0x0400070F RID: 1807
        private string sht_B;

        // Token: 0x0400070E RID: 1806
        private MTexture texture;

        public float ballAngle;

        public int pitch;

        public const string mainPath = "Zenravio/MountSteep/gnomepuzzle/receiver/";
    }

}
