/* Stand-in for the game's native voxel engine plugin "mc": chunk columns of Voxel.Config's size (each cell
   a block id and a BlockState), kept in memory and in one file per chunk under persistentDataPath/worldName,
   filled by the game's generator callback; chunk events to the game's listener; block meshes handed out
   through a queue; collision boxes for SPhysicManager. All work is synchronous, on the calling thread. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <sys/stat.h>

#define CX 16
#define CY 128
#define CZ 16
#define AT(x, y, z) (((x) * CY + (y)) * CZ + (z))
#define SLOTS 1024
#define SOLID 1      /* BlockState.Solid */
#define WATER 8      /* BlockState.Water */
#define STATE_MUST 3 /* BlockState.StateMust */
enum { CHUNK_CREATED, CHUNK_READY, CHUNK_UPDATE, CHUNK_REMOVE }; /* the game's ChunkEvent */

typedef struct { int x, y; } v2i;
typedef struct { int x, y, z; } v3i;
typedef struct { float x, y, z; } v3;
typedef void (*generator)(void *chunk, int x, int z);
typedef struct { const char *path, *name; generator gen; int saveTerrain; } world_config;
typedef struct { float *vertices, *uv; int *indices; } mesh_ptr; /* the game's MeshPtr */

typedef struct chunk
{
    int x, z, ready, dirty, remesh;
    struct chunk *next;
    unsigned char block[CX * CY * CZ];
    unsigned short state[CX * CY * CZ];
} chunk;

typedef struct { int n, cap; float *v, *uv, lo[3], hi[3]; } sub;
typedef struct mesh { int x, z; sub s[3]; struct mesh *next; } mesh; /* sub-meshes: opaque, alpha-test, water */

static chunk *table[SLOTS], *pool;
static mesh *head, *tail;
static char *path, *name;
static generator gen;
static int save_terrain, guide;
static void (*on_chunk)(int e, void *chunk);
static struct { float uv[12]; int state, models; } prefab[256];
static float water_uv[4] = { 0, 0, 1, 1 }; /* its size is the tile size of every block sprite */
static unsigned char *stamp;
static int sx, sy, sz;

static int floor_to(int v, int n) { return v - (v % n + n) % n; }
static unsigned slot(int x, int z) { return ((unsigned)x * 73856093u ^ (unsigned)z * 19349663u) % SLOTS; }

static chunk *find(int x, int z)
{
    chunk *c;
    x = floor_to(x, CX);
    z = floor_to(z, CZ);
    for (c = table[slot(x, z)]; c && (c->x != x || c->z != z); c = c->next);
    return c;
}

/* The chunk of the cell at c-local x, y, z (cells outside c are looked up in the world); x, z become local to it. */
static chunk *locate(chunk *c, int *x, int y, int *z)
{
    int wx, wz;
    if (!c || y < 0 || y >= CY)
        return NULL;
    if (*x >= 0 && *x < CX && *z >= 0 && *z < CZ)
        return c;
    wx = c->x + *x;
    wz = c->z + *z;
    if (!(c = find(wx, wz)))
        return NULL;
    *x = wx - c->x;
    *z = wz - c->z;
    return c;
}

static void touch(chunk *c) { if (c && c->ready) c->remesh = 1; }

static void touch_around(chunk *c)
{
    touch(find(c->x - 1, c->z));
    touch(find(c->x + CX, c->z));
    touch(find(c->x, c->z - 1));
    touch(find(c->x, c->z + CZ));
}

static void changed(chunk *c, int x, int z)
{
    if (!c->ready)
        return;
    c->dirty = c->remesh = 1;
    if (x == 0 || z == 0 || x == CX - 1 || z == CZ - 1)
        touch_around(c);
}

static void event(int e, chunk *c) { if (on_chunk) on_chunk(e, c); }

/* ---- chunks ---- */

void SetConfig(world_config config)
{
    free(path);
    free(name);
    path = strdup(config.path);
    name = strdup(config.name);
    gen = config.gen;
    save_terrain = config.saveTerrain;
}

void SetGuideMode(int mode) { guide = mode; }

void SetWorldData(const unsigned char *bytes, int x, int y, int z)
{
    free(stamp);
    stamp = bytes ? memcpy(malloc((size_t)x * y * z), bytes, (size_t)x * y * z) : NULL;
    sx = x;
    sy = y;
    sz = z;
}

void SetListener(void *block, void *world, void (*chunk_listener)(int e, void *chunk)) { on_chunk = chunk_listener; }

/* The chunk's save file; none in guide mode. */
static FILE *chunk_file(chunk *c, const char *mode)
{
    char f[4096];
    if (guide || !path)
        return NULL;
    snprintf(f, sizeof f, "%s/%s", path, name);
    mkdir(f, 0777);
    snprintf(f, sizeof f, "%s/%s/%d_%d.chunk", path, name, c->x, c->z);
    return fopen(f, mode);
}

static int load(chunk *c)
{
    FILE *f = chunk_file(c, "rb");
    int ok = f && fread(c->block, sizeof c->block, 1, f) == 1 && fread(c->state, sizeof c->state, 1, f) == 1;
    if (f)
        fclose(f);
    return ok;
}

static void save(chunk *c)
{
    FILE *f;
    if (!c->dirty || !(f = chunk_file(c, "wb")))
        return;
    fwrite(c->block, sizeof c->block, 1, f);
    fwrite(c->state, sizeof c->state, 1, f);
    fclose(f);
    c->dirty = 0;
}

/* The world data volume ([x][y][z], from world 0, 0, 0) replaces the cells it covers. */
static void stamp_into(chunk *c)
{
    int x, y, z, wx, wz;
    for (x = 0; stamp && x < CX; x++)
        for (z = 0; z < CZ; z++)
        {
            wx = c->x + x;
            wz = c->z + z;
            if (wx < 0 || wz < 0 || wx >= sx || wz >= sz)
                continue;
            for (y = 0; y < sy && y < CY; y++)
            {
                c->block[AT(x, y, z)] = stamp[(wx * sy + y) * sz + wz];
                c->state[AT(x, y, z)] = c->block[AT(x, y, z)] ? STATE_MUST : 0;
            }
        }
}

void *AddChunk(int x, int z)
{
    chunk *c = find(x, z);
    unsigned s;
    if (c)
        return c;
    if ((c = pool))
        pool = c->next;
    else
        c = malloc(sizeof *c);
    memset(c, 0, sizeof *c);
    c->x = floor_to(x, CX);
    c->z = floor_to(z, CZ);
    s = slot(c->x, c->z);
    c->next = table[s];
    table[s] = c;
    event(CHUNK_CREATED, c);
    if (!load(c))
    {
        if (gen)
            gen(c, c->x, c->z);
        stamp_into(c);
        c->dirty = save_terrain;
    }
    c->ready = c->remesh = 1;
    touch_around(c);
    event(CHUNK_READY, c);
    return c;
}

/* Removed chunks go to a pool, so that handles the game still holds stay readable (and not ready). */
void RemoveChunk(chunk *c)
{
    chunk **p;
    if (!c)
        return;
    event(CHUNK_REMOVE, c);
    save(c);
    for (p = &table[slot(c->x, c->z)]; *p != c; p = &(*p)->next);
    *p = c->next;
    c->ready = 0;
    c->next = pool;
    pool = c;
    touch_around(c);
}

void *GetChunk(int x, int y, int z) { return y < 0 || y >= CY ? NULL : find(x, z); }
int IsChunkReady(chunk *c) { return c && c->ready; }
void GetChunkPosition(chunk *c, v2i *xz) { xz->x = c->x; xz->y = c->z; }

int GetBlockAt(chunk *c, int x, int y, int z) { return (c = locate(c, &x, y, &z)) ? c->block[AT(x, y, z)] : 0; }
int GetStateAt(chunk *c, int x, int y, int z) { return (c = locate(c, &x, y, &z)) ? c->state[AT(x, y, z)] : 0; }

void SetBlockAt(chunk *c, int x, int y, int z, int block)
{
    if (!(c = locate(c, &x, y, &z)))
        return;
    c->block[AT(x, y, z)] = (unsigned char)block;
    changed(c, x, z);
}

void SetStateAt(chunk *c, int x, int y, int z, int state)
{
    if (!(c = locate(c, &x, y, &z)))
        return;
    c->state[AT(x, y, z)] = (unsigned short)state;
    changed(c, x, z);
}

void SaveChunk(int x, int z)
{
    chunk *c = find(x, z);
    if (c)
        save(c);
}

void ExitApp(void)
{
    int i;
    chunk *c;
    for (i = 0; i < SLOTS; i++)
        for (c = table[i]; c; c = c->next)
            save(c);
}

int isSaving(void) { return 0; } /* saving is done within the calls that save */
void WaitLoadingFinish(void) {}  /* loading is done within AddChunk */

/* The engine's frame hooks: meshes of changed chunks are made at Tick; nothing else waits for a frame. */
void LateUpdate(void) {}
void FixedUpdate(void) {}

/* ---- meshes ---- */

void AddPrefab(int id, const float *uv, int state, int models_count, const int *models)
{
    if (uv)
        memcpy(prefab[id].uv, uv, sizeof prefab[id].uv);
    else
        memset(prefab[id].uv, 0, sizeof prefab[id].uv);
    prefab[id].state = state;
    prefab[id].models = models_count;
}

void SetWaterUV(float x, float y, float w, float h)
{
    water_uv[0] = x;
    water_uv[1] = y;
    water_uv[2] = w;
    water_uv[3] = h;
}

/* Faces in the order of AddPrefab's uv: -Z, -X, -Y, +Z, +X, +Y; corners clockwise seen from outside. */
static const int normal[6][3] = { { 0, 0, -1 }, { -1, 0, 0 }, { 0, -1, 0 }, { 0, 0, 1 }, { 1, 0, 0 }, { 0, 1, 0 } };
static const int corner[6][4][3] = {
    { { 0, 0, 0 }, { 0, 1, 0 }, { 1, 1, 0 }, { 1, 0, 0 } },
    { { 0, 0, 1 }, { 0, 1, 1 }, { 0, 1, 0 }, { 0, 0, 0 } },
    { { 0, 0, 1 }, { 0, 0, 0 }, { 1, 0, 0 }, { 1, 0, 1 } },
    { { 1, 0, 1 }, { 1, 1, 1 }, { 0, 1, 1 }, { 0, 0, 1 } },
    { { 1, 0, 0 }, { 1, 1, 0 }, { 1, 1, 1 }, { 1, 0, 1 } },
    { { 0, 1, 0 }, { 0, 1, 1 }, { 1, 1, 1 }, { 1, 1, 0 } },
};
static const int tile[4][2] = { { 0, 0 }, { 0, 1 }, { 1, 1 }, { 1, 0 } };

/* Cells to mesh: a chunk (and its loaded neighbours) or a volume [x][y][z] of block ids. */
typedef struct { chunk *c; const unsigned char *b; int sx, sy, sz; } source;

static int cell(source *s, int x, int y, int z, int *state)
{
    chunk *c;
    *state = 0;
    if (!s->c)
        return x < 0 || y < 0 || z < 0 || x >= s->sx || y >= s->sy || z >= s->sz ? 0 : s->b[(x * s->sy + y) * s->sz + z];
    if (!(c = locate(s->c, &x, y, &z)))
        return 0;
    *state = c->state[AT(x, y, z)];
    return c->block[AT(x, y, z)];
}

static int opaque(int block, int state) { return block && !(state & WATER) && prefab[block].state && !prefab[block].models; }

static void quad(sub *s, int x, int y, int z, int f, const float *uv)
{
    int i, k;
    if (s->n + 4 > s->cap)
    {
        s->cap = s->cap * 2 + 64;
        s->v = realloc(s->v, s->cap * 3 * sizeof(float));
        s->uv = realloc(s->uv, s->cap * 2 * sizeof(float));
    }
    for (i = 0; i < 4; i++, s->n++)
    {
        for (k = 0; k < 3; k++)
        {
            float p = (float)((k == 0 ? x : k == 1 ? y : z) + corner[f][i][k]);
            s->v[s->n * 3 + k] = p;
            s->lo[k] = s->n && s->lo[k] < p ? s->lo[k] : p;
            s->hi[k] = s->n && s->hi[k] > p ? s->hi[k] : p;
        }
        s->uv[s->n * 2] = uv[0] + tile[i][0] * water_uv[2];
        s->uv[s->n * 2 + 1] = uv[1] + tile[i][1] * water_uv[3];
    }
}

/* One quad per face that borders a cell that is not opaque (water shows no faces between water cells). */
static mesh *build(source *s, int sizex, int sizey, int sizez)
{
    mesh *m = calloc(1, sizeof *m);
    int x, y, z, f, b, st, nb, nst, water;
    for (x = 0; x < sizex; x++)
        for (y = 0; y < sizey; y++)
            for (z = 0; z < sizez; z++)
            {
                if (!(b = cell(s, x, y, z, &st)))
                    continue;
                water = st & WATER;
                for (f = 0; f < 6; f++)
                {
                    nb = cell(s, x + normal[f][0], y + normal[f][1], z + normal[f][2], &nst);
                    if (opaque(nb, nst) || (water && nb && (nst & WATER)))
                        continue;
                    quad(&m->s[water ? 2 : opaque(b, st) ? 0 : 1], x, y, z, f, water ? water_uv : prefab[b].uv + f * 2);
                }
            }
    return m;
}

void Tick(void)
{
    int i;
    chunk *c;
    mesh *m;
    for (i = 0; i < SLOTS; i++)
        for (c = table[i]; c; c = c->next)
            if (c->remesh)
            {
                source s = { c };
                m = build(&s, CX, CY, CZ);
                m->x = c->x;
                m->z = c->z;
                if (tail)
                    tail->next = m;
                else
                    head = m;
                tail = m;
                c->remesh = 0;
            }
}

mesh *PopMesh(void)
{
    mesh *m = head;
    if (m && !(head = m->next))
        tail = NULL;
    return m;
}

void ReleaseMeshData(mesh *m)
{
    int i;
    for (i = 0; i < 3; i++)
    {
        free(m->s[i].v);
        free(m->s[i].uv);
    }
    free(m);
}

void GetMeshPosition(mesh *m, v3i *xyz)
{
    xyz->x = m->x;
    xyz->y = 0;
    xyz->z = m->z;
}

int GetVertexCount(mesh *m, int index) { return m->s[index].n; }

void GetMeshBounds(mesh *m, int index, float *min, float *max)
{
    memcpy(min, m->s[index].lo, sizeof m->s[index].lo);
    memcpy(max, m->s[index].hi, sizeof m->s[index].hi);
}

/* Copies sub-mesh index into the game's buffers; returns the index count (two triangles per quad). */
int PeekMesh(mesh *m, int index, mesh_ptr p)
{
    sub *s = &m->s[index];
    int q, *t;
    if (!s->n)
        return 0;
    memcpy(p.vertices, s->v, s->n * 3 * sizeof(float));
    memcpy(p.uv, s->uv, s->n * 2 * sizeof(float));
    for (q = 0; q < s->n / 4; q++)
    {
        t = p.indices + q * 6;
        t[0] = t[3] = q * 4;
        t[1] = q * 4 + 1;
        t[2] = t[4] = q * 4 + 2;
        t[5] = q * 4 + 3;
    }
    return s->n / 4 * 6;
}

void GenerateCustomMesh(const unsigned char *blocks, int x, int y, int z, void (*receiver)(v2i xy, void *data))
{
    source s = { NULL, blocks, x, y, z };
    v2i xy = { 0, 0 };
    mesh *m = build(&s, x, y, z);
    receiver(xy, m);
    ReleaseMeshData(m);
}

/* ---- collision boxes: the solid cells in and around the bounds given since PhysicBoxStart ---- */

static v3i *bounds, *given;
static int nbounds, capbounds, ngiven, capgiven;

static int solid(v3i p)
{
    chunk *c = find(p.x, p.z);
    return c && p.y >= 0 && p.y < CY && (c->state[AT(p.x - c->x, p.y, p.z - c->z)] & SOLID);
}

static int same(v3i a, v3i b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

void PhysicBoxStart(void) { nbounds = 0; }

void AddCheckBounds(v3 from, v3 to)
{
    v3i lo = { (int)floorf(from.x) - 1, (int)floorf(from.y) - 1, (int)floorf(from.z) - 1 };
    v3i hi = { (int)floorf(to.x) + 1, (int)floorf(to.y) + 1, (int)floorf(to.z) + 1 };
    if (nbounds + 2 > capbounds)
        bounds = realloc(bounds, (capbounds = capbounds * 2 + 16) * sizeof *bounds);
    bounds[nbounds++] = lo;
    bounds[nbounds++] = hi;
}

/* Whether the box at p is still wanted; a box no longer wanted is taken back. */
int HaveBox(v3i p)
{
    int i;
    for (i = 0; i < nbounds; i += 2)
        if (solid(p) && p.x >= bounds[i].x && p.y >= bounds[i].y && p.z >= bounds[i].z &&
            p.x <= bounds[i + 1].x && p.y <= bounds[i + 1].y && p.z <= bounds[i + 1].z)
            return 1;
    for (i = 0; i < ngiven && !same(given[i], p); i++);
    if (i < ngiven)
        given[i] = given[--ngiven];
    return 0;
}

/* The next wanted box that the game does not have yet. */
int GetBox(v3i *box)
{
    int i, k;
    v3i p;
    for (i = 0; i < nbounds; i += 2)
        for (p.x = bounds[i].x; p.x <= bounds[i + 1].x; p.x++)
            for (p.y = bounds[i].y; p.y <= bounds[i + 1].y; p.y++)
                for (p.z = bounds[i].z; p.z <= bounds[i + 1].z; p.z++)
                {
                    if (!solid(p))
                        continue;
                    for (k = 0; k < ngiven && !same(given[k], p); k++);
                    if (k < ngiven)
                        continue;
                    if (ngiven == capgiven)
                        given = realloc(given, (capgiven = capgiven * 2 + 16) * sizeof *given);
                    *box = given[ngiven++] = p;
                    return 1;
                }
    return 0;
}

/* Saves and drops the whole world. */
void Exit(void)
{
    int i;
    chunk *c;
    ExitApp();
    for (i = 0; i < SLOTS; i++)
        while ((c = table[i]))
        {
            table[i] = c->next;
            c->ready = 0;
            c->next = pool;
            pool = c;
        }
    while (head)
        ReleaseMeshData(PopMesh());
    on_chunk = NULL;
    ngiven = nbounds = 0;
}
