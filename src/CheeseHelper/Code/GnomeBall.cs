using System;
using Microsoft.Xna.Framework;
using Celeste;
using Monocle;
using Celeste.Mod.Entities;
using FMOD.Studio;

namespace Celeste.Mod.CheeseHelper.Code

{
    // Token: 0x02000060 RID: 96
    [Tracked(false)]
    [CustomEntity(new string[]
    {
        "CheeseHelper/GnomeBall"
    })]
    public class GnomeBall : Entity

    {
        // Token: 0x060002AF RID: 687 RVA: 0x0000C45C File Offset: 0x0000A65C
        public GnomeBall()
        {
            rand = new Random();
            timer = 0.4f;
            angleWORD = "0";
            timerToDead = 0;
            critRand = 0;
            hostile = false;
            tune = 1;
            Add(this.sprite = GFX.SpriteBank.Create("badeline_projectile"));
            base.Collider = new Hitbox(4f, 4f, -2f, -2f);
            base.Depth = -1000000;
            Add(new PlayerCollider(new Action<Player>(this.OnPlayer), null, null));
        }

        // Token: 0x060002B1 RID: 689 RVA: 0x0000C65C File Offset: 0x0000A85C
        public GnomeBall Init(Shooter boss, Vector2 target, float angle, string WORD, int pitch, bool hostile = false)
        {
            InitErase();
            tune = pitch;
            this.boss = boss;
            this.anchor = (this.Position = boss.Center);
            this.angleOffset = angle;
            this.targetPt = target;
            this.dead = (this.hasBeenInCamera = false);
            this.cantKillTimer = GnomeBall.CantKillTime;
            this.appearTimer = GnomeBall.AppearTime;
            angleWORD = WORD;
            InitSpeed();
            return this;
        }

        // Token: 0x060002B2 RID: 690 RVA: 0x0000C6DC File Offset: 0x0000A8DC
        public GnomeBall Init(ProjectileReceiver boss, Vector2 target, float angle, string WORD, int pitch, bool hostile = false)
        {
            InitErase();
            tune = pitch;
            this.boss2 = boss;
            this.anchor = (this.Position = boss.Center);
            this.angleOffset = angle;
            this.targetPt = target;
            this.dead = (this.hasBeenInCamera = false);
            this.cantKillTimer = GnomeBall.CantKillTime;
            angleWORD = WORD;
            this.appearTimer = GnomeBall.AppearTime;
            InitSpeed();
            return this;
        }

        // Token: 0x060002B3 RID: 691 RVA: 0x0000C788 File Offset: 0x0000A988
        public GnomeBall Init(Boff boss, Vector2 target, float angle, string WORD, int pitch, bool hostilee = false)
        {
            InitErase();
            this.hostile = true;
            tune = pitch;
            this.boss3 = boss;
            this.anchor = (this.Position = boss.Center + new Vector2(16f, -32f));
            this.angleOffset = angle;
            this.targetPt = target;
            this.dead = (this.hasBeenInCamera = false);
            this.cantKillTimer = 0.25f;
            angleWORD = WORD;
            this.appearTimer = GnomeBall.AppearTime;
            timer = 4f;
            critRand = rand.Next(100);
            InitSpeed();
            return this;
        }

        // Token: 0x060002B5 RID: 693 RVA: 0x0000CAA8 File Offset: 0x0000ACA8
        private void InitErase()
        {

        }

        // Token: 0x060002B6 RID: 694 RVA: 0x0000CAD4 File Offset: 0x0000ACD4
        private void InitSpeed()
        {
            if (this.angleOffset != 0f)
            {
                this.speed = Calc.Rotate(this.speed, this.angleOffset);
            }

            this.perp = Calc.SafeNormalize(Calc.Perpendicular(this.speed));
        }

        // Token: 0x060002B8 RID: 696 RVA: 0x0000CB70 File Offset: 0x0000AD70
        public override void Added(Scene scene)
        {
            base.Added(scene);
            this.level = base.SceneAs<Level>();
        }

        // Token: 0x060002B9 RID: 697 RVA: 0x0000CB88 File Offset: 0x0000AD88
        public override void Update()
        {
            Level level = base.Scene as Level;

            timerToDead = timerToDead + Engine.DeltaTime;
            if (timerToDead >= 1200)
            {
                Destroy();
            }

            if (this.timer > 0)
            {
                this.timer -= Engine.DeltaTime;
            }
            else
            {
                if (hostile)
                {
                    Destroy();
                }
                this.timer = 0;
            }

            if (this.appearTimer > 0f)
            {
                Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                this.appearTimer -= Engine.DeltaTime;
            }
            else
            {
                this.anchor += this.speed * Engine.DeltaTime;

                if (this.hostile)
                {
                    if (level.Session.GrabbedGolden == true) critRand = 99;

                    if (level.Session.GetFlag("gn1") != true)
                    {
                        if (level.Session.GrabbedGolden == true)
                        {
                            Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                        }
                        else
                        {
                            Position += Calc.Rotate(new Vector2(150, 0), this.angleOffset) * Engine.DeltaTime;
                        }
                    }
                    else
                    {
                        if (critRand >= 92) 
                        {
                            if (level.Session.GrabbedGolden == true)
                            {
                                Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                            }
                            else
                            {
                                Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                            }
                        }
                        else
                        {
                            Position += Calc.Rotate(new Vector2(250, 0), this.angleOffset) * Engine.DeltaTime;
                        }
                    }
                }
                else
                {
                    Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                }

                if (!this.dead)
                {
                        if (base.CollideCheck<Solid>() && !this.hostile)
                        {
                            Destroy();
                        }

                    if (!this.hostile)
                    {
                        ProjectileReceiver rcv = base.CollideFirst<ProjectileReceiver>();
                        if (rcv?.Active ?? false)
                        {
                            rcv.pitch = this.tune;
                            if (rcv.pitch >= 5)
                            {
                                Random rnd = new Random();
                                rcv.pitch = rnd.Next(4) + 1;
                            }
                            if (this.angleWORD == rcv.rcv_angle.ToString())
                            {
                                rcv.OnReceive();
                            }
                        }
                    }
                }
                base.Update();
            }
        }

        // Token: 0x060002BA RID: 698 RVA: 0x0000CF44 File Offset: 0x0000B144
        private void OnPlayer(Player player)
        {
            Level level = base.Scene as Level;
            if (!this.dead)
            {
                if (level.Session.GrabbedGolden == true) critRand = 99;

                if (this.hostile && !level.Session.GetFlag("ouchie"))
                {
                    level.Session.SetFlag("ouchie", true);
                    level.Session.SetFlag("setRegen", true);
                    if (critRand >= 92)
                    {
                        level.Session.SetFlag("crit", true);
                    }
                    Destroy();
                }
            }
        }

        // Token: 0x060002BF RID: 703 RVA: 0x0000D24C File Offset: 0x0000B44C
        public override void Render()
        {
            Level level = base.Scene as Level;

            Color color = Color.Blue;
            if (this.hostile && this.boss == null)
            {
                color = Color.White;
                if (critRand >= 92) color = Color.Black;
            }
            Vector2 position = this.sprite.Position;
            this.sprite.Color = Color.Black;
            this.sprite.Position = position + new Vector2(-1f, 0f);
            sprite.Render();
            this.sprite.Position = position + new Vector2(1f, 0f);
            sprite.Render();
            this.sprite.Position = position + new Vector2(0f, -1f);
            sprite.Render();
            this.sprite.Position = position + new Vector2(0f, 1f);
            sprite.Render();
            this.sprite.Color = color;
            this.sprite.Position = position;
            base.Render();
        }


        // Token: 0x060002C3 RID: 707 RVA: 0x0000D555 File Offset: 0x0000B755
        public void Destroy()
        {
            this.dead = true;
            base.RemoveSelf();
        }

        // Token: 0x0400017F RID: 383
        private const float MoveSpeed = 100f;


        // Token: 0x04000181 RID: 385
        private const float CantKillTime = 0.15f;

        // Token: 0x04000182 RID: 386
        private const float AppearTime = 0.1f;

        private const float UP = 270f;

        private const float DOWN = 90f;

        private const float LEFT = 180f;

        private const float RIGHT = 0f;

        // Token: 0x040001A7 RID: 423
        private Random rand;

        private float timerToDead;

        // Token: 0x040001A5 RID: 421
        private Shooter boss;

        private ProjectileReceiver boss2;

        private Boff boss3;
        // Token: 0x040001A1 RID: 417
        private Level level;

        // Token: 0x040001A9 RID: 425
        private Vector2 speed;

        // Token: 0x04000184 RID: 388
        private Vector2 anchor;

        // Token: 0x04000185 RID: 389
        private Vector2 perp;

        // Token: 0x04000186 RID: 390
        private Vector2 targetPt;

        // Token: 0x04000187 RID: 391
        public float angleOffset;

        // Token: 0x04000188 RID: 392
        private bool dead;

        // Token: 0x04000189 RID: 393
        private float cantKillTimer;

        // Token: 0x0400018B RID: 395
        private float appearTimer;

        // Token: 0x0400018D RID: 397
        private bool hasBeenInCamera;

        // Token: 0x04000198 RID: 408
        private float timer;

        // Token: 0x0400019C RID: 412
        private string angleWORD;

        private int critRand;

        // Token: 0x0400019F RID: 415
        public bool hostile;

        public int tune;

        // Token: 0x040001BE RID: 446
        private Sprite sprite;

        // Token: 0x02000063 RID: 99
        public enum ShotPatterns


        {
            Single,
            Double,
            Triple
        }
    }
}
